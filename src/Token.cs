/*
 * A rotatable, draggable piece holding one rune per dimension, placed onto tiles. Pointer down
 * tilts it slightly and enlarges it. A click without a drag swaps its runes and turns it a quarter
 * turn between the board's pre-rotate and post-rotate calls. A drag makes it the board's dragged
 * object and moves any rune not yet over a tile. Update eases the scale toward its target while
 * the token is interactable and the token manager is not animating.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Token : BaseTile,
    IDragHandler, IBeginDragHandler, IEndDragHandler,
	IPointerDownHandler, IPointerClickHandler
{
    public const float STANDARD_SCALE = 1.5f;
    public const float MANIP_SCALE = 1.7f;
    public const float ROTATION_PREVIEW_ANGLE = 10.0f;
    public CanvasGroup   CanvasGroup;

    private bool        m_Rotated = false;
    private float       m_ShadowLength = 0.0f;
    /// <summary>
    /// Target for Update's easing: 1.7 while pressed for a turn, 1.5 otherwise.
    /// </summary>
    private float       m_TargetScale = STANDARD_SCALE;

    public void Initialize( Board board )
    {
        m_Board = board;

        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            // Destroys runes from an earlier call so repeat initialization leaves no extras, then
            // builds fresh ones at the token's origin inside its transform.
            if( m_Runes[d] != null )
            {
                Destroy( m_Runes[d].gameObject );
            }

            m_Runes[d] = Instantiate(GameData.Instance.RuneSharedData.RunePrefab[d]).GetComponent<Rune>();
            m_Runes[d].Initialize( board, d, this, Vector2.zero, transform as RectTransform );
        }
    }

    public void SetInteractable( bool interactable )
    {
        CanvasGroup.interactable = interactable;
        CanvasGroup.blocksRaycasts = interactable;
    }

    public void SetHovering( float amount )
    {
        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            m_Runes[d].SetHoveringAmount( amount );
        }
    }

    public void SetShadowLength( float shadowLength )
    {
        m_ShadowLength = shadowLength;
    }

    public override float GetShadowLength( float baseLength )
    {
        // m_ShadowLength blends from the given base toward 1; for example, a base of 0.2 at 0.5
        // gives 0.6.
        return Mathf.Lerp( baseLength, 1.0f, m_ShadowLength );
    }

    public bool IsRotated()
    {
        return m_Rotated;
    }

    public void SetRotated( bool rotated )
    {
        m_Rotated = rotated;
    }

    //
    // Interaction Handlers
    //
    #region

    public void OnPointerDown( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        SoundManager.Instance.OnTokenInteract();

        if( m_Board.IsTurnEnabled() )
        {
            // Tilts by 10 degrees as a preview, with the sign chosen by the current rotation
            // state.
            SetRotationAngle( 0.0f, m_Rotated ? ROTATION_PREVIEW_ANGLE : -ROTATION_PREVIEW_ANGLE );
            m_TargetScale = MANIP_SCALE;
        }
    }

    public void OnPointerClick( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // Treat it as a click only if the drag has not started
        if( data.dragging )
        {
            return;
        }

        if( m_Board.IsInputLocked() )
        {
            return;
        }

        if( !m_Board.IsTurnEnabled() )
        {
            return;
        }

        m_Board.OnPreTokenRotate( this );

        // Swaps the runes, gives the first the second's sibling order, then turns by ±90 degrees
        // according to the state before it is toggled below.
        m_Runes[0].SwapWith( m_Runes[1] );
        m_Runes[0].transform.SetSiblingIndex( m_Runes[1].transform.GetSiblingIndex() );
        SetRotationAngle( m_Rotated ? -90.0f : 90.0f, 0.0f );

        SoundManager.Instance.OnTokenRotate(m_Rotated);

        m_Rotated = !m_Rotated;
        m_TargetScale = STANDARD_SCALE;

        m_Board.OnPostTokenRotate( this );
    }

    public void OnBeginDrag( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        m_TargetScale = STANDARD_SCALE;

        m_Board.SetDraggedObject( this );
        StartHover( data.position );

        // Update the rotation without animating
        SetRotationAngle( GetRotationAngle(), 0.0f );
    }

    public void OnDrag( PointerEventData data )
    {
        if( !IsInputValid( data ) )
        {
            return;
        }

        // The token counts as over a tile only when every rune is. Any rune that is not follows
        // the pointer, and the destination effect is cleared.
        bool isHoveringTile = true;

        for( int d = 0; d < NUM_DIMENSIONS; ++d )
        {
            if( !m_Runes[d].IsHoveringTile() )
            {
                m_Runes[d].Hover( data.position );
                isHoveringTile = false;
            }
        }

        if( !isHoveringTile )
        {
            m_Board.SetDragDestinationFX(null);
        }
    }

    public void OnEndDrag( PointerEventData data )
    {
		if( !IsInputValid( data ) )
		{
			return;
		}

        m_Board.SetDraggedObject( null );
        m_Board.SetDragSourceFX( null );

        // The hover is kept while cannot-drop feedback plays.
        if( !m_Board.IsShowingCannotDropFeedback() )
        {
            EndHover();
        }
    }

    // Applies target scale if not dragging
    public void Update()
    {
        if( !CanvasGroup.interactable || m_Board.GetTokenManager().IsAnimating() )
            return;

        float scale = transform.localScale.x;
        // Frame-rate independent easing; the factor weights the current scale against the target.
        scale = Mathf.Lerp( m_TargetScale, scale, TimeHelper.FrameIndependentMulFactor(0.75f) );
        transform.localScale = new Vector3( scale, scale, 1.0f );
    }
    #endregion
}
