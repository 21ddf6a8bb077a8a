/*
 * Models one board cell with a rune per dimension, a rounded-corner background and full pointer
 * handling. Initialize creates the runes and caches shader and animation ids. UpdateImage squares
 * the corners that face queued-available neighbours, and LateUpdate tints the cell as its scale
 * changes. Pointer down makes either the active token or this tile the board's dragged object, and
 * enter and exit build or drop hover previews. A release resolves against the board's destination
 * tile: runes are copied in between Board.OnPreDrop and OnPostDrop, or cannot-drop feedback is
 * shown. m_Available gates drops, raycasts and dragging.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Serializable so the prefab reference can be set as a nested field in the inspector.
/// </summary>
[Serializable]
public class TileSharedData
{
    public GameObject TilePrefab;
}

public class Tile : BaseTile,
    IDragHandler, IBeginDragHandler, IEndDragHandler, ICanvasRaycastFilter,
    IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    /// <summary>
    /// Corner factor given to every exposed corner in UpdateImage; corners that touch a neighbour
    /// get 0 instead.
    /// </summary>
    public const float ROUNDEDNESS = 0.64f;

    public CanvasGroup          TileCanvasGroup;
    public RoundedCornersRect   RoundedRect;
    public LongShadow           LongShadow;
    public Animator             Animator;

    private TokenManager        m_TokenManager;
    private int                 m_X;
    private int                 m_Y;
    /// <summary>
    /// Scale the tint was last computed for; LateUpdate recolours only when the x scale differs
    /// from it.
    /// </summary>
    private float               m_PreviousScale = 0.0f;
    private int                 m_UseAlphaClipID;

    public float                LongShadowAlpha = 1.0f;

    private int                 m_TileConstructAnimation;
    private int                 m_TileDeconstructAnimation;
    private int                 m_TileSwitchAnimation;

    /// <summary>
    /// Current availability. It decides whether drops, raycasts and dragging are accepted and
    /// whether the shadow and background show.
    /// </summary>
    private bool                m_Available = false;
    /// <summary>
    /// Availability for the state being moved to. Neighbours read it in UpdateImage, so corners
    /// match the coming layout while animations play.
    /// </summary>
    private bool                m_QueuedAvailable = false;
    /// <summary>
    /// Rune types waiting for OnShowRunes; index 0 holds the horizontal type and index 1 the
    /// vertical one.
    /// </summary>
    private RuneType[]          m_QueuedRuneTypes = new RuneType[NUM_DIMENSIONS];

    /// <summary>
    /// Set while this tile is a drag source or preview target; OnDrag starts a fresh Hover only
    /// while it is false.
    /// </summary>
    private bool                m_HoveringOverTile = false;

    /// <summary>
    /// Must run before any other call. It creates one rune per dimension from the shared prefabs,
    /// placed at this tile's board-space position inside the board's runes layer.
    /// </summary>
    public void Initialize( Board board, TokenManager tokenManager, int x, int y )
    {
        m_Board = board;
        m_TokenManager = tokenManager;
        m_X = x;
        m_Y = y;

        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            m_Runes[d] = Instantiate(GameData.Instance.RuneSharedData.RunePrefab[d]).GetComponent<Rune>();
            m_Runes[d].Initialize( m_Board, d, this, UIUtils.TileSpace2BoardSpace(this), m_Board.RunesLayer );
        }

        RoundedRect.SetSkinColor( IsPrimaryColor() ? SkinColor.TilePrimary : SkinColor.TileSecondary );
        // Copies the material so the per-tile _UseAlphaClip value set in UpdateImage does not
        // spread to other tiles that share it.
        RoundedRect.material = new Material(RoundedRect.material);
        m_UseAlphaClipID = Shader.PropertyToID("_UseAlphaClip");

        m_TileConstructAnimation = Animator.StringToHash("TileConstruct");
        m_TileDeconstructAnimation = Animator.StringToHash("TileDeconstruct");
        m_TileSwitchAnimation = Animator.StringToHash("TileSwitch");

        // Parent the long shadow to the ShadowLayer so it is always below everything else
        LongShadow.transform.SetParent(CanvasManager.Instance.ShadowsLayer);
    }

    // Animations
    #region

    public void Construct( bool immediate )
    {
        // Normalized time 1 jumps straight to the end pose for an immediate build; 0 plays the
        // animation from the start.
        SetAvailable( true );

        // This is also triggered manually, but we need to trigger it for the reset too
        if( immediate )
            Animator.Play( m_TileConstructAnimation, 0, 1.0f );
        else
            Animator.Play( m_TileConstructAnimation, 0, 0.0f );
    }

    public void Deconstruct()
    {
        SetAvailable( false );
        
        // This is also triggered manually, but we need to trigger it for the reset too
        Animator.Play( m_TileDeconstructAnimation, 0, 0.0f );
    }

    public void Switch()
    {
        SetAvailable( true );

        // This is also triggered manually, but we need to trigger it for the reset too
        Animator.Play( m_TileSwitchAnimation, 0, 0.0f );
    }

    public bool IsPlayingAnimation()
    {
        // Layer 0 counts as playing until its normalized time reaches 1.
        return Animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f - Mathf.Epsilon;
    }

    public void SetClearPending( int dimension )
    {
        m_Runes[dimension].SetClearPending();
    }

    public bool IsClearPending( int dimension )
    {
        return m_Runes[dimension].IsClearPending();
    }

    #endregion

    public void UpdateImage()
    {
        PuzzleInfo puzzle = CanvasManager.Instance.GamePanel.GetPuzzleManager().GetPuzzleInfo();
        // Without puzzle info, no corner is forced square.
        bool isHardCorner = puzzle != null ? puzzle.IsHardCorner( m_X, m_Y ) : false;

        Tile neighborWest = m_Board.GetTileAtNoCheck(m_X - 1, m_Y);
        Tile neighborEast = m_Board.GetTileAtNoCheck(m_X + 1, m_Y);
        Tile neighborNorth = m_Board.GetTileAtNoCheck(m_X, m_Y + 1);
        Tile neighborSouth = m_Board.GetTileAtNoCheck(m_X, m_Y - 1);

        // Check if we are playing the start or end animation
        if (neighborWest       != null && !neighborWest.m_QueuedAvailable) neighborWest  = null;
        if (neighborEast       != null && !neighborEast.m_QueuedAvailable) neighborEast  = null;
        if (neighborNorth      != null && !neighborNorth.m_QueuedAvailable) neighborNorth = null;
        if (neighborSouth      != null && !neighborSouth.m_QueuedAvailable) neighborSouth = null;

        // A corner is square when a counted neighbour shares either of its edges, or when a
        // hard-corner puzzle marks that board corner. For example, a tile whose only neighbour is
        // to the east keeps its top-left and bottom-left corners at 0.64.
        RoundedRect.TopLeftRoundedness = (isHardCorner && m_X == 0 && m_Y == 2) || (neighborWest || neighborNorth) ? 0.0f : ROUNDEDNESS;
        RoundedRect.TopRightRoundedness = (isHardCorner && m_X == 2 && m_Y == 2) || (neighborEast || neighborNorth) ? 0.0f : ROUNDEDNESS;
        RoundedRect.BottomLeftRoundedness = (isHardCorner && m_X == 0 && m_Y == 0) || (neighborWest || neighborSouth) ? 0.0f : ROUNDEDNESS;
        RoundedRect.BottomRightRoundedness = (isHardCorner && m_X == 2 && m_Y == 0) || (neighborEast || neighborSouth) ? 0.0f : ROUNDEDNESS;

        // The shadow and background follow current availability, while the corners follow queued
        // availability.
        LongShadow.gameObject.SetActive(m_Available);
        RoundedRect.enabled = m_Available;

        bool fullSquareTile = RoundedRect.TopLeftRoundedness < Mathf.Epsilon && RoundedRect.TopRightRoundedness < Mathf.Epsilon
            && RoundedRect.BottomLeftRoundedness < Mathf.Epsilon && RoundedRect.BottomRightRoundedness < Mathf.Epsilon;
        // Alpha clipping stays on while any corner is rounded and is turned off for a fully square
        // tile.
        RoundedRect.material.SetInt( m_UseAlphaClipID, fullSquareTile ? 0 : 1);
    }

    public bool IsPrimaryColor()
    {
        // Checkerboard parity: (0,0) and (1,1) are primary, while (1,0) is secondary.
        return ((m_X & 1) == (m_Y & 1));
    }

    public void SetAvailable( bool available )
    {
        m_Available = available;
    }

    protected void LateUpdate()
    {
        // Update color
        float currentScale = RoundedRect.transform.localScale.x;
        if (currentScale != m_PreviousScale)
        {
            m_PreviousScale = currentScale;

            Skin skin = SkinManager.Instance.GetActiveSkin();
            Color baseColor = IsPrimaryColor() ? skin.TileColor1 : skin.TileColor2;
            Color bubbleColor = skin.BubbleColor;

            // The colour blends toward the bubble colour as the scale drops below 1, along a
            // seventh-power curve. Scale 0.5 gives 0.5^7 ≈ 0.008, almost the base colour, while
            // scale 0 gives the pure bubble colour.
            float lerp = 1.0f - Mathf.Clamp01(currentScale);
            lerp = Mathf.Pow(lerp, 7.0f);

            RoundedRect.color = Color.Lerp(baseColor, bubbleColor, lerp);
        }

        // Copied every frame, so the public LongShadowAlpha field drives the shadow's fade.
        this.LongShadow.Alpha = this.LongShadowAlpha;
    }

    public bool IsAvailable()
    {
        return m_Available;
    }

    public bool IsDraggable()
    {
        // Dragging needs availability, at least one movable rune among the first two, and drag
        // enabled on the board.
        if ( !IsAvailable() )
        {
            return false;
        }

        if ( !m_Runes[0].CanMoveRune() && !m_Runes[1].CanMoveRune() )
        {
            return false;
        }

        if( !m_Board.IsDragEnabled() )
        {
            return false;
        }

        return true;
    }

    // Returns the X position of the tile (0 - 2 horizontally)
    public int GetX() { return m_X; }

    // Returns the Y position of the tile (0 - 2 vertically)
    public int GetY() { return m_Y; }

    // Returns the index of the tile on the board
    public int GetTileIndex() { return m_X + m_Y * Board.BOARD_SIZE; }

    //
    // Dragging Operations
    //

    public bool CanDrop( BaseTile baseTile )
    {
        // Refused when unavailable, or when in some dimension the source rune can move and this
        // tile already holds a rune there. An empty slot or an immovable source rune passes.
        if( !m_Available )
        {
            return false;
        }

        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            if( baseTile.GetVisualRune(d).CanMoveRune() && HasRune(d) )
            {
                return false;
            }
        }

        return true;
    }

    private void OnDrop( BaseTile baseTile )
    {
        // Read before the loop and applied after the copies, so the swap acts on the runes this
        // tile now holds.
        bool swapped = baseTile.AreRunesSwapped();

        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            if( baseTile.HasRune(d) )
            {
                Rune sourceRune = baseTile.GetVisualRune(d);
                Rune targetRune = m_Runes[d];

                // Only movable runes are copied, but every present rune is still raised to the top
                // and given the source's hover amount.
                if( sourceRune.CanMoveRune() )
                {
                    targetRune.CopyFrom( sourceRune );
                }

                targetRune.transform.SetAsLastSibling();
                targetRune.SetHoveringAmount( baseTile.GetVisualRune(d).GetHoveringAmount() );
            }
        }

        if( swapped )
        {
            SwapRunes();
        }

        EndHover();
        SetCurrentPositionAsTargetPosition();
    }
    
    private void ShowCannotDropFeedback( BaseTile sourceTile, bool showFX )
    {
        // Registers the source with the board's cannot-drop feedback and hovers it over this tile;
        // with showFX, each of its present runes is registered too.
        m_Board.TriggerCannotDropFeedback();
        m_Board.AddCannotDropFeedback( sourceTile );
        sourceTile.Hover( this );

        if( showFX )
        {
            for( int d = 0; d < NUM_DIMENSIONS; ++d )
            {
                if( sourceTile.HasRune(d) )
                {
                    m_Board.AddCannotDropFeedback(sourceTile.GetVisualRune(d));
                }
            }
        }
    }

    public bool IsRaycastLocationValid( Vector2 sp, Camera eventCamera )
    {
        // Unity's raycast filter, so the tile ignores the pointer while board input is locked or
        // the tile is unavailable.
        return !m_Board.IsInputLocked() && m_Available;
    }

    //
    // Handlers
    //

    public void OnPointerDown( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        if( m_Board.IsInputLocked() )
        {
            return;
        }

        Token token = m_TokenManager.GetActiveToken();
        SoundManager.Instance.OnTokenInteract();
        // An active token that fits here, or any token while dragging is off, becomes the dragged
        // object and previews its drop. Otherwise a draggable tile becomes the drag source itself.
        if( token != null && ( CanDrop( token ) || !m_Board.IsDragEnabled() ) )
        {
            m_Board.SetDraggedObject( token );
            CreateDropPreview( token );
            m_Board.SetDragDestinationFX(this);
        }
        else if( IsDraggable() )
        {
            m_Board.SetDraggedObject( this );
            m_HoveringOverTile = true;
            StartHover( data.position );
            m_Board.SetDragSourceFX(this);
        }
    }

    public void OnPointerUp( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // A release with a chosen destination runs the pointer-based drop; otherwise only the drop
        // sound plays.
        if( m_Board.GetDragDestinationTile() != null )
            OnDrop( data );
        else
            SoundManager.Instance.OnTokenDrop();

        m_Board.SetDraggedObject( null );
        m_Board.SetDragSourceFX(null);

        // While either rune shows cannot-drop feedback, the hover is left for that feedback to
        // finish.
        if( !m_Runes[0].IsCannotDropFeedback() && !m_Runes[1].IsCannotDropFeedback() )
        {
            EndHover();
        }
    }

    public void OnBeginDrag( PointerEventData data )
    {
    }

    public void OnDrag( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // Runs only before a destination is picked. With no source tile, the active token follows
        // the pointer, and a draggable tile that is not yet hovering follows it as well.
        if ( m_Board.GetDragDestinationTile() == null && !m_Board.IsInputLocked() )
        {
            if (m_Board.GetDragSourceTile() == null)
            {
                m_TokenManager.GetActiveToken().Hover(data.position);
            }

            if (!m_HoveringOverTile && IsDraggable())
            {
                Hover(data.position);
            }
        }
    }

    public void OnEndDrag( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // Returns early so the cannot-drop feedback keeps its hover.
        if( m_Board.IsShowingCannotDropFeedback() )
        {
            return;
        }

        Token token = m_TokenManager.GetActiveToken();
        if( token != null )
        {                    
            token.EndHover();
        }

        if( IsDraggable() )
        {                    
            EndHover();
        }
    }

    public void OnDrop( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // The drop is resolved against the board's destination tile, which may differ from this
        // tile; this runs from OnPointerUp as well as from the Unity drop event.
        if( m_Board.IsInputLocked() || m_Board.GetDragDestinationTile() == null )
        {
            return;
        }

        Tile dst = m_Board.GetDragDestinationTile();
        dst.RemovePreview();
        dst.RemoveTokenPreview();

        // Source
        Tile tile = data.pointerDrag != null ? data.pointerDrag.GetComponent<Tile>() : null;
        // A source tile that can no longer be dragged counts as absent, so the token-only path
        // below is used.
        if (tile != null && !tile.IsDraggable()) tile = null;

        Token token = m_TokenManager.GetActiveToken();

        if( token != null )
        {
            if( tile != null )
            {
                tile.RemovePreview();

                // Tile move: the destination takes the source's runes, the source is emptied, and
                // the token then fills the vacated source tile, all between the board's pre-drop
                // and post-drop calls.
                if( dst.CanDrop( tile ) )
                {
                    SoundManager.Instance.OnTokenDrop();

                    m_Board.OnPreDrop( tile, dst );

                    dst.OnDrop( tile );

                    for( int d = 0; d < NUM_DIMENSIONS; ++d )
                    {
                        tile.SetRuneType( d, RuneType.None );
                    }

                    tile.OnDrop( token );

                    m_Board.OnPostDrop( tile, dst );
                }
                else if( tile != dst )
                {
                    dst.ShowCannotDropFeedback(tile, showFX: true);
                    tile.ShowCannotDropFeedback(token, showFX: false);
                }
            }
            else if( dst.CanDrop( token ) )
            {
                SoundManager.Instance.OnTokenDrop();

                m_Board.OnPreDrop( null, dst );

                dst.OnDrop( token );

                m_Board.OnPostDrop( null, dst );
            }
            else if( tile != dst )
            {
                dst.ShowCannotDropFeedback(token, showFX: true);
            }
        }
    }

    public void OnPointerEnter( PointerEventData data )
    {
        BaseTile draggedObject = m_Board.GetDraggedObject();

        if( draggedObject != null && !m_Board.IsInputLocked() )
        {
            SoundManager.Instance.OnTileSnap();

            Tile tile = draggedObject as Tile;

            m_Board.SetDragDestinationFX(this);

            Token token = m_TokenManager.GetActiveToken();
            // A dragged token previews on this tile. When the dragged tile re-enters itself,
            // previews clear and it hovers over itself again. Any other tile previews a move, with
            // the token filling the source.
            if( tile == null )
            {
                CreateDropPreview( token );
            }
            else if( tile == this )
            {
                RemovePreview();
                RemoveTokenPreview();
                Hover( this );
            }
            else
            {
                CreateMovePreview( tile, token );
            }
        }
    }

    public void OnPointerExit( PointerEventData data )
    {
        Tile tile = m_Board.GetDraggedObject() as Tile;
        if( tile != null )
        {
            tile.RemovePreview();
        }

        if( tile == this )
        {
            Token token = m_TokenManager.GetActiveToken();
            token.Hover(this);
        }

        // During a token drag this clears this tile's previews; the destination effect is cleared
        // only when this tile was the destination.
        if( tile != null || m_Board.GetDragDestinationTile() != null )
        {
            if( tile == null )
            {
                RemovePreview();
                RemoveTokenPreview();
            }

            if( m_Board.GetDragDestinationTile() == this )
            {
                m_Board.SetDragDestinationFX(null);
            }
        }
    }

    //
    // Visual feedback for drag/drop
    //

    private void CreateDropPreview( Token source )
    {
        CreatePreviewInternal( source );
    }


    private void CreateMovePreview( Tile dragged, Token token )
    {
        // Both halves of the swap are shown: the dragged tile hovers over this tile, and the token
        // hovers over the dragged tile's spot.
        CreatePreviewInternal( dragged );
        dragged.CreatePreviewInternal( token );
    }

    private void CreatePreviewInternal( BaseTile source )
    {
        source.Hover( this );          
        m_HoveringOverTile = true;
    }

    private void RemoveTokenPreview()
    {
        Token token = m_TokenManager.GetActiveToken();
        if( token != null )
        {
            token.EndHover();
        }
    }

    private void RemovePreview()
    {
        m_HoveringOverTile = false;
    }

    public void SetQueuedState( bool available, RuneType horizontal, RuneType vertical )
    {
        // Nothing visible changes here; UpdateImage and OnShowRunes read these values later.
        m_QueuedAvailable = available;
        m_QueuedRuneTypes[0] = horizontal;
        m_QueuedRuneTypes[1] = vertical;
    }

    public void OnShowRunes()
    {
        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            m_Runes[d].Flip(m_QueuedRuneTypes[d], 0.0f);
        }
    }

    public void OnHideRunes()
    {
        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            m_Runes[d].Flip(RuneType.None, 0.0f);
        }
    }

    public bool IsHoveringOverTile()
    {
        return m_HoveringOverTile;
    }
}
