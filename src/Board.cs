using UnityEngine;
using System.Collections.Generic;

// Describes a board
public class Board : MonoBehaviour
{
    // Dimensions of the board (3x3)
    public static readonly int BOARD_SIZE = 3;

    // Zoom scale and positions
    private const float ZOOM_IN_SCALE = 1.51f;
    private const float ZOOM_OUT_SCALE = 1.38f;
    private const float ZOOM_IN_POS  = 35.0f;
    private const float ZOOM_OUT_POS = -35.0f;

    // Prefab for the line clear effect
    public GameObject LineClearFXPrefab;

    // Layers managed by the board
    public RectTransform TileShadowsLayer;
    public RectTransform TilesLayer;
    public RectTransform ConnectorsLayer;
    public RectTransform RunesLayer;
    public RectTransform DragShadowLayer;
    public RectTransform DragLayer;
    public RectTransform HintsLayer;

    // All Tiles on this board. 
    private List<Tile> m_AllTiles;
    // 2D Tile indexing: m_Tiles[x,y] <=> m_Tiles[x + y*BOARD_SIZE]
    private Tile[,] m_Tiles;
    // All connectors
    private List<Connector> m_Connectors;

    // Token Manager
    private TokenManager m_TokenManager;

    // Effect Manager
    private EffectManager m_EffectManager;

    // Input state management
    private int m_InputLocked = 0;
    private int m_Paused = 0;
    
    // Camera Zoom Management
    float m_TargetScale;
    Vector2 m_TargetPos;

    // Whether rotation is enabled
    private bool m_TurnEnabled;

    // Whether drag is enabled
    private bool m_DragEnabled;
    
    // Drag FX management
    private float m_CannotDropFeedbackTimer;
    private List<BaseTile> m_CannotDropTiles = new List<BaseTile>();
    private List<Rune> m_CannotDropRunes = new List<Rune>();
    private Tile m_DragSourceTile;
    private Tile m_DragDestinationTile;
    private DragFX m_DragSourceFX;
    private DragFX m_DragDestinationFX;
    private BaseTile m_DraggedObject;

    // Hint management
    public GameObject HintMovePrefab;
    public GameObject HintRotatePrefab;
    public GameObject HintUndoPrefab;
    private HintFX m_CurrentHint;
    private HintType m_HintType;

    // Used for checking for valid moves
    private List<ClearedLineInfo> m_LastMove = new List<ClearedLineInfo>();

    public Board()
    {
        m_AllTiles = new List<Tile>();
        m_Tiles = new Tile[BOARD_SIZE, BOARD_SIZE];
        m_Connectors = new List<Connector>();
        m_EffectManager = new EffectManager();

        // Start zoomed in, so the first Update frames interpolate from the prefab's scale towards
        // ZOOM_IN_SCALE and ZOOM_IN_POS.
        m_TargetScale = ZOOM_IN_SCALE;
        m_TargetPos = new Vector2(0, ZOOM_IN_POS);

        m_TurnEnabled = true;
        m_DragEnabled = true;
    }
 
    // Returns Tile at position x,y [0-2]. NULL if position is out or not containing a tile
    public Tile GetTileAt(int x, int y)
    {
        Tile t = GetTileAtNoCheck(x, y);
        return (t != null && t.IsAvailable()) ? t : null;
    }

    // Returns Tile at position x,y [0-2]. Might be NULL but still return the tile even if it is unconstructed.
    public Tile GetTileAtNoCheck(int x, int y)
    {
        if (x >= 0 && x < BOARD_SIZE && y >= 0 && y < BOARD_SIZE)
            return m_Tiles[x, y];
        else
            return null;
    }

    // Returns true if a tile exists at position x,y
    public bool IsTileAvailable(int x, int y)
    {
        return GetTileAt(x, y) != null;
    }

    public List<Tile> GetAllTiles()
    {
        return m_AllTiles;
    }

    public TokenManager GetTokenManager()
    {
        return m_TokenManager;
    }

    public void Initialize(TokenManager tokenManager)
    {   
        m_TokenManager = tokenManager;
        m_TokenManager.InitializeTokens(this);

        // Create the tiles. Create in the correct order for the transparency ordering to work.
        // Create them one layer after the other (order in depth, more or less)
        GameObject tilePrefab = GameData.Instance.TileSharedData.TilePrefab;
        for (int j = 0; j < BOARD_SIZE; j++)
        {
            for (int i = 0; i < BOARD_SIZE; i++)
            {
                Tile tile = GameObject.Instantiate(tilePrefab).GetComponent<Tile>();
                tile.transform.SetParent(TilesLayer, false);
                m_Tiles[i, j] = tile;
                tile.Initialize(this, m_TokenManager, i, j);
                m_AllTiles.Add(tile);
            }
        }

        // Reorder the shadows
        for (int k = BOARD_SIZE + BOARD_SIZE - 2; k >= 0; k--)
        {
            for (int j = 0; j < BOARD_SIZE; j++)
            {
                for (int i = BOARD_SIZE - 1; i >= 0; i--)
                {
                    if (i + (BOARD_SIZE - j - 1) == k)
                    {
                        Tile tile = m_Tiles[i, j];
                        LongShadow shadow = tile.LongShadow;
                        shadow.transform.SetAsLastSibling();
                    }
                }
            }
        }
       

        // Create the connectors
        GameObject connectorPrefab = GameData.Instance.ConnectorPrefab;
        // Horizontal connectors join (i,j) to (i+1,j): 2 x 3 = 6 of them. The vertical pass below
        // adds 3 x 2 = 6 more, so a 3x3 board always has 12 connectors.
        for (int i = 0; i < BOARD_SIZE - 1; i++)
        {
            for (int j = 0; j < BOARD_SIZE; j++)
            {
                Connector horizontalConnector = Instantiate(connectorPrefab, Vector3.zero, Quaternion.identity).GetComponent<Connector>();
                horizontalConnector.Initialize(this, m_Tiles[i, j], m_Tiles[i + 1, j]);
                m_Connectors.Add(horizontalConnector);
            }
        }
        for (int i = 0; i < BOARD_SIZE; i++)
        {
            for (int j = 0; j < BOARD_SIZE - 1; j++)
            {
                Connector verticalConnector = Instantiate(connectorPrefab, Vector3.zero, Quaternion.identity).GetComponent<Connector>();
                verticalConnector.Initialize(this, m_Tiles[i, j], m_Tiles[i, j + 1]);
                m_Connectors.Add(verticalConnector);
            }
        }
    }

    // Zoom In the board
    public void ZoomIn()
    {
        m_TargetScale = ZOOM_IN_SCALE;
	    m_TargetPos = new Vector2(0.0f, ZOOM_IN_POS);
    }

    // Zoom Out the board
    public void ZoomOut()
    {
        m_TargetScale = ZOOM_OUT_SCALE;
        m_TargetPos = new Vector2(0.0f, ZOOM_OUT_POS);
    }

    // Update all the connectors
    public void UpdateConnectorsVisual()
    {
        for (int i = 0; i < m_Connectors.Count; i++)
            m_Connectors[i].UpdateVisual();
    }

    // Compute the tile bounding box
    public void ComputeBoundaries(out int xMin, out int yMin, out int xMax, out int yMax)
    {
        // Start with min at the far corner and max at zero so any available tile tightens both. If
        // no tile is available the result is inverted (xMin = 2, xMax = 0), and callers must allow
        // for that.
        xMin = BOARD_SIZE - 1;
        yMin = BOARD_SIZE - 1;
        xMax = 0;
        yMax = 0;
        for (int i = 0; i < m_AllTiles.Count; i++)
        {
            Tile t = m_AllTiles[i];
            if (t.IsAvailable())
            {
                int x = t.GetX();
                int y = t.GetY();
                xMin = Mathf.Min(xMin, x);
                yMin = Mathf.Min(yMin, y);
                xMax = Mathf.Max(xMax, x);
                yMax = Mathf.Max(yMax, y);
            }
        }
    }

    // Enable/disable turning
    public void SetTurnEnabled(bool turnEnabled)
    {
        m_TurnEnabled = turnEnabled;
    }

    // Returns true if the board allows rotation
    public bool IsTurnEnabled()
    {
        return m_TurnEnabled;
    }

    // Enable/disable dragging
    public void SetDragEnabled(bool dragEnabled)
    {
        m_DragEnabled = dragEnabled;
    }

    // Returns true if the board allows dragging
    public bool IsDragEnabled()
    {
        return m_DragEnabled;
    }

    // Called when the token is about to rotate
    public void OnPreTokenRotate(Token token)
    {
	    // Count the number of turns so far for metrics
        GameInfo.Instance.OnTurn();
    }

    // Called after the token rotation is finished
    public void OnPostTokenRotate(Token token)
    {
        CanvasManager.Instance.GamePanel.OnTokenRotate(this);
    }

    // Called when some runes are about to be dropped onto the board
    // source == null => runes come from the active token.
    public void OnPreDrop(Tile source, Tile dest)
    {
        CanvasManager.Instance.GamePanel.OnPreDrop(source, dest);

        // Update metrics
        if (source == null)
        {
            GameInfo.Instance.OnDrop();
        }
        else if (dest.GetRuneType(0) == RuneType.None && dest.GetRuneType(1) == RuneType.None)
        {
            GameInfo.Instance.OnMove();
        }
        else
        {
            GameInfo.Instance.OnMerge();
        }
    }

    // Called after runes have been dropped onto the board
    public void OnPostDrop(Tile source, Tile dest)
    {
        // Try to clear the full lines
        ClearRunes();
        
        // Select a new active token
        m_TokenManager.NextToken();
        
        

        // If there is no remaining rune to clear, lock the input
        if (m_TokenManager.GetActiveToken().GetRuneType(0) == RuneType.None)
            LockInput();

        // Notify the game that a Drop operation has been completed.
        GameInfo.Instance.OnPostDrop(this);
        
        CanvasManager.Instance.GamePanel.OnPostDrop(source, dest);
    }

    // Is the board ready (idle)?
    public bool IsReady()
    {
        if (m_EffectManager.IsPlayingFX())
        {
            return false;
        }

        for (int i = 0; i < m_AllTiles.Count; i++)
        {
            if (m_AllTiles[i].IsPlayingAnimation())
            {
                return false;
            }
        }

        return true;
    }

    // A board is cleared when there is no FlipRune left.
    public bool IsCleared()
    {
        for (int i = 0; i < m_AllTiles.Count; i++)
        {
            Tile tile = m_AllTiles[i];
            if (tile.IsAvailable())
            {
                for (int j = 0; j < BaseTile.NUM_DIMENSIONS; j++)
                {
                    // A rune already flagged clear-pending counts as gone. This lets the board
                    // report cleared before the clear animation finishes.
                    if (tile.GetFlipRuneType(j) != RuneType.None && !tile.IsClearPending(j))
                    {
                        return false;
                    }
                }
            }

        }
        return true;
    }

    // Returns true if the board is cleared except for 2 incomplete lines.
    // This check is used to prevent getting to a state in which it's not
    // possible to get to the board solution.
    public bool HasOnlyIncompleteLines()
    {
        // Count FlipRune that are not in the process of being cleared.
        int numUnclearedFlipRunes = 0;
        for (int i = 0; i < m_AllTiles.Count; i++)
        {
            for (int j = 0; j < BaseTile.NUM_DIMENSIONS; j++)
            {
                // Unlike IsCleared, this counts HasRune(j) rather than the flip rune type, so the
                // two checks can disagree on the same board.
                if (m_AllTiles[i].IsAvailable() &&
                    m_AllTiles[i].HasRune(j) && 
                    !m_AllTiles[i].IsClearPending(j))
                {
                    numUnclearedFlipRunes++;
                }
            }
        }

        // If there is exactly 2 FlipRunes, check that they are part of 2 and only 2 incomplete lines.
        if (numUnclearedFlipRunes == 2)
        {
            // Dimension 0 is a row and dimension 1 a column. It returns true as soon as one
            // incomplete line is found. It does not check that both remaining runes lie on
            // incomplete lines.
            for (int i = 0; i < BOARD_SIZE; i++)
            {
                if (IsIncompleteLine(0, i) || IsIncompleteLine(1, i))
                {
                    return true;
                }
            }
        }

        return false;
    }

    // Returns true if [line] on the specified [dimension] is an incomplete line.
    // An incomplete line is a line with 2 runes of the same type and an empty
    // slot somewhere in between.
    private bool IsIncompleteLine(int dimension, int line)
    {
        // Get Tiles
        Tile t0 = dimension == 0 ? GetTileAt(0, line) : GetTileAt(line, 0);
        Tile t1 = dimension == 0 ? GetTileAt(1, line) : GetTileAt(line, 1);
        Tile t2 = dimension == 0 ? GetTileAt(2, line) : GetTileAt(line, 2);
        if (t0 == null || t1 == null || t2 == null) return false;

        // Get Tile rune types
        RuneType r0 = t0.IsClearPending(dimension) ? RuneType.None : t0.GetRuneType(dimension);
        RuneType r1 = t1.IsClearPending(dimension) ? RuneType.None : t1.GetRuneType(dimension);
        RuneType r2 = t2.IsClearPending(dimension) ? RuneType.None : t2.GetRuneType(dimension);

        // The patterns are [_, A, A], [A, _, A] and [A, A, _]. Because && binds tighter than ||,
        // each side of the || is one whole pattern.
        if (r0 == RuneType.None && r1 != RuneType.None && r1 == r2 ||
            r1 == RuneType.None && r0 != RuneType.None && r0 == r2 ||
            r2 == RuneType.None && r1 != RuneType.None && r1 == r0)
        {
            return true;
        }

        return false;
    }

    // For construction
    private void SetQueuedState(bool[] shapeMask, RuneType[] hRunes, RuneType[] vRunes)
    {
        // If either rune array is null, nothing is queued, not even the shape mask. Tiles then
        // keep whatever queued state they had before.
        if (hRunes != null && vRunes != null)
        {
            for (int j = 0; j < BOARD_SIZE; j++)
            {
                for (int i = 0; i < BOARD_SIZE; i++)
                {
                    // The flat arrays are row-major. Index = i + j*3, so (2,1) maps to index 5.
                    m_Tiles[i, j].SetQueuedState(shapeMask[i + j * BOARD_SIZE], hRunes[i + j * BOARD_SIZE], vRunes[i + j * BOARD_SIZE]);
                }
            }
        }
    }

    // Construct the tiles with a certain shapeMask and put the runes
    public void Construct(bool[] shapeMask, RuneType[] hRunes, RuneType[] vRunes, bool immediate)
    {
        SoundManager.Instance.OnBoardConstruct();
        SetQueuedState(shapeMask, hRunes, vRunes);
        
        if (immediate)
        {
            TriggerBoardAnimation(tile =>
            {
                if (shapeMask[tile.GetTileIndex()])
                {
                    tile.Construct(true);
                }
            });
        }
        else
        {
            TriggerBoardAnimation(tile =>
            {
                if (shapeMask[tile.GetTileIndex()])
                {
                    // Each tile's construction waits 0.075 s after the previous queued effect,
                    // which gives the cascade its stagger.
                    m_EffectManager.Queue(new ConstructEffect(tile, 0.075f));
                }
            });
        }
        
    }

    // For construction
    private class ConstructEffect : DelayEffect
    {
        private Tile m_Tile;
        public ConstructEffect(Tile tile, float delay) : base(delay) { m_Tile = tile; }
        public override void OnActivate(Board board, EffectManager effectManager)
        {
            m_Tile.Construct(false);
        }
    }


    public void Deconstruct()
    {
        SoundManager.Instance.OnBoardDeconstruct();
        TriggerBoardAnimation(tile =>
        {
            if (tile.IsAvailable())
            {
                m_EffectManager.Queue(new DeconstructEffect(tile, 0.1f));
            }
        });
    }

    private class DeconstructEffect : DelayEffect
    {
        private Tile m_Tile;
        public DeconstructEffect(Tile tile, float delay) : base(delay) { m_Tile = tile; }
        public override void OnActivate(Board board, EffectManager effectManager)
        {
            m_Tile.Deconstruct();
        }
    }

    // Switch to a new shapemask/runes
    public void SwitchTo(bool[] shapeMask, RuneType[] hRunes, RuneType[] vRunes)
    {
	    // A switch requested while an earlier one is still queued replaces it. Only the latest
	    // layout is applied.
	    m_EffectManager.RemoveEffectsOfType<PreSwitchEffect>();
	    m_EffectManager.Queue(new PreSwitchEffect(shapeMask, hRunes, vRunes));
    }

    // All the tiles that are available will play an animation in cascade..
    delegate void TileCallback(Tile tile); 
    private void TriggerBoardAnimation(TileCallback tileCallback)
    {
        // Tiles are visited by anti-diagonal i + j, from the far corner (2,2), where k = 4, down
        // to (0,0). This makes the cascade sweep diagonally across the board. Note that i starts
        // at BOARD_SIZE, one past the grid. GetTileAtNoCheck returns null there, so that cell is
        // skipped.
        for (int k = BOARD_SIZE + BOARD_SIZE - 2; k >= 0; k--)
        {
            for (int j = 0; j < BOARD_SIZE; j++)
            {
                for (int i = BOARD_SIZE; i >= 0; i--)
                {
                    if (i + j == k)
                    {
                        Tile tile = GetTileAtNoCheck(i, j);
                        if (tile != null)
                        {
                            tileCallback.Invoke(tile);
                        }
                    }

                }
            }
        }
    }

    // Class that represents an info about each line that has been cleared
    public struct ClearedLineInfo
    {
        public int m_Dimension;
        public int m_Line;
        public RuneType m_RuneType;
        public int m_Length;
        public Vector2 m_FXPosition;
        public ClearedLineInfo(int dimension, int line, RuneType runeType, int length, Vector2 fxPosition) 
        { 
            m_Dimension = dimension;
            m_Line = line;
            m_RuneType = runeType;
            m_Length = length;
            m_FXPosition = fxPosition; 
        }
    }

    // Push all monochrome runes into the board
    private void ClearRunes()
    {  
        // m_LastMove only ever describes the most recent drop. It is emptied even when that drop
        // clears no lines.
        m_LastMove.Clear();

        int linesCleared = 0;

        PreClearLineEffect preClearLineEffect = null;
        PostClearLineEffect postClearLineEffect = null;
        
        // for all lines
        for (int dimension = 0; dimension < BaseTile.NUM_DIMENSIONS; dimension++)
        {
            for (int line = 0; line < BOARD_SIZE; line++)
            {
                // Check if the line can be cleared
                RuneType lineRuneType = GetLineRuneType(dimension, line);
                if (lineRuneType == RuneType.None) continue;

                // Create the clear effect if not created yet
                if (preClearLineEffect == null)
                {
                    preClearLineEffect = new PreClearLineEffect();
                    m_EffectManager.Queue(preClearLineEffect);
                }
                if (postClearLineEffect == null)
                {
                    postClearLineEffect = new PostClearLineEffect();
                }
                
                // clear the line
                ClearLine(dimension, line, lineRuneType, postClearLineEffect);
                linesCleared++;
            }
        }

        // Notify the line clear effect about the number of lines that
        // have been cleared.
        if (preClearLineEffect != null)
        {
            // This is set after the pre-effect was queued. It works because the effect reads the
            // count only when it activates later.
            preClearLineEffect.SetLinesCleared(linesCleared);
        }

        if (postClearLineEffect != null)
        {
            m_EffectManager.Queue(postClearLineEffect);
        }
    }

    // Returns the RuneType to be clear if the selected line was pushed in
    private RuneType GetLineRuneType(int dimension, int line)
    {
        RuneType result = RuneType.None;
        for (int i = 0; i < BOARD_SIZE; i++)
        {
            Tile tile = (dimension == 0 ? GetTileAt(i, line) : GetTileAt(line, i));

            // A missing tile is skipped rather than blocking the clear. A line with holes can
            // still clear if every tile that is present matches. A line with no tiles at all
            // returns None.
            if (tile == null) continue;

            RuneType runeType = tile.GetRuneType(dimension);

            // no rune, the line cannot be cleared
            if (runeType == RuneType.None)
                return RuneType.None;

            // first rune, init the runeType to be cleared
            if (result == RuneType.None)
                result = runeType;
            
            // next runes, make sure it is the same runeType, or that the line cannot be cleared
            else if (result != runeType)
                return RuneType.None;
        }

        return result;
    }

    // Clear a line in on the board
    private void ClearLine(int dimension, int line, RuneType lineRuneType, PostClearLineEffect postClearLineEffect)
    {
	    // A 0.1 s pause before each line, so several cleared lines play one after another.
	    m_EffectManager.Queue(new DelayEffect(0.1f));
	
        ClearLineEffect clearLineEffect = new ClearLineEffect(lineRuneType, dimension, postClearLineEffect);
        m_EffectManager.Queue(clearLineEffect);
        int numRunes = 0;
        
        for (int i = 0; i < BOARD_SIZE; i++)
        {
            Tile tile = (dimension == 0 ? GetTileAt(i, line) : GetTileAt(line, i));
            if (tile == null) continue;

            // Flagging the rune now, before the effect runs, lets IsCleared and IsIncompleteLine
            // treat it as already gone.
            tile.SetClearPending(dimension);
            clearLineEffect.AddTile(tile);
            numRunes++;
        }

        m_LastMove.Add(new ClearedLineInfo(dimension, line, lineRuneType, numRunes, clearLineEffect.GetFXPosition()));
    }
    
    // For switching
    private class PreSwitchEffect : Effect
    {
        private bool[] m_ShapeMask;
        private RuneType[] m_HRunes;
        private RuneType[] m_VRunes;
        public PreSwitchEffect(bool[] shapeMask, RuneType[] hRunes, RuneType[] vRunes) 
        {
            m_ShapeMask = shapeMask;
            m_HRunes = hRunes;
            m_VRunes = vRunes;
        }
        public override void OnActivate(Board board, EffectManager effectManager)
        {
            board.SetQueuedState(m_ShapeMask, m_HRunes, m_VRunes);
            SoundManager.Instance.OnBoardSwitch();

            // chainLength is counted but never read.
            int chainLength = 0;
            board.TriggerBoardAnimation(
                tile =>
                {
                    bool currAvailable = tile.IsAvailable();
                    bool newAvailable = m_ShapeMask[tile.GetX() + tile.GetY() * Board.BOARD_SIZE];
                    // Tiles that are unavailable now and absent from the new mask get no effect.
                    if (currAvailable && newAvailable)
                    {
                        // Remaining tiles
                        effectManager.Queue(new SwitchEffect(tile, 0.05f));
                        chainLength ++;
                    }
                    else if (currAvailable && !newAvailable)
                    {
                        // Deconstructed tiles
                        effectManager.Queue(new DeconstructEffect(tile, 0.05f));
                        chainLength ++;
                    }
                    else if (!currAvailable && newAvailable)
                    {
                        // Constructed tiles
                        effectManager.Queue(new ConstructEffect(tile, 0.05f));
                        chainLength ++;
                    }
                });
            effectManager.Queue(new DelayEffect(0.3f));
        }
    }

    // For switching
    private class SwitchEffect : DelayEffect
    {
        private Tile m_Tile;
        public SwitchEffect(Tile tile, float delay) : base(delay) { m_Tile = tile; }
        public override void OnActivate(Board board, EffectManager effectManager)
        {
            m_Tile.Switch();
        }
    }

    // Increases the nummber of pending inputs by 1
    public void LockInput()
    {
        // Locks nest like a counter. Only the 0→1 transition disables the token, and only the
        // matching 1→0 in UnlockInput re-enables it. Every LockInput needs exactly one
        // UnlockInput.
        if (++m_InputLocked == 1)
        {
            Token activeToken = m_TokenManager.GetActiveToken();
            if (activeToken != null)
            {
                activeToken.SetInteractable(false);
            }
        }
    }

    // Decreases the nummber of pending inputs by 1
    public void UnlockInput()
    {
        if (--m_InputLocked == 0)
        {
            Token activeToken = m_TokenManager.GetActiveToken();
            if (activeToken != null)
            {
                activeToken.SetInteractable(true);
            }
        }
    }

    // Returns true if the input is locked (pending input or hide/show process)
    public bool IsInputLocked()
    {
        // Input is also treated as locked while there is no active token or while any effect is
        // playing, whatever the counter says.
        return m_InputLocked > 0 || m_TokenManager.GetActiveToken() == null || m_EffectManager.IsPlayingFX();
    }

    public void Pause()
    {
        m_Paused++;
    }

    public void Unpause()
    {
        m_Paused--;
    }

    public bool IsPaused()
    {
        return m_Paused > 0;
    }

    // Returns the EffectManager of the board
    public EffectManager GetEffectManager()
    {
        return m_EffectManager;
    }

    public bool IsPlayingFX()
    {
        return m_EffectManager.IsPlayingFX();
    }

    private void Update()
    {
        UpdateCannotDropFeedback();

        // Update the effects fx
        m_EffectManager.Update(this);
        
        // Zoom in/out
        float scale = Mathf.Lerp(m_TargetScale, transform.localScale.x, TimeHelper.FrameIndependentMulFactor(0.88f));
        transform.localScale = new Vector3(scale, scale, 1);

        Vector2 pos = Vector2.Lerp(m_TargetPos, ((RectTransform)transform).anchoredPosition, TimeHelper.FrameIndependentMulFactor(0.88f));
        ((RectTransform)transform).anchoredPosition = pos;
    }

    // Set the object currently being dragged (BaseTile)
    public void SetDraggedObject(BaseTile baseTile)
    {
        m_DraggedObject = baseTile;
    }

    // Get the object currently being dragged (BaseTile)
    // Usually, Tokens and Tiles inherit from BaseTile.
    public BaseTile GetDraggedObject()
    {
        return m_DraggedObject;
    }


    /*
     * Cannot Drop Feedback
     */

    // Trigger the cannot drop feedback.
    public void TriggerCannotDropFeedback()
    {
        // Already showing
        if (IsShowingCannotDropFeedback())
        {
            return;
        }

        // Lock Inputs, Play the cannot drop sound, and trigger the feedback timer
        SoundManager.Instance.OnCannotDrop();
        this.LockInput();
        // The feedback lasts 1 second. UpdateCannotDropFeedback counts it down, restores the
        // registered tiles and runes, and calls the single matching UnlockInput.
        m_CannotDropFeedbackTimer = 1.0f;
    }

    public float GetCannotDropFeedbackRemainingTime()
    {
        return m_CannotDropFeedbackTimer;
    }

    // Add a tile that must be reset to its original state after the cannot drop timer is over.
    public void AddCannotDropFeedback(BaseTile tile)
    {
        m_CannotDropTiles.Add(tile);
    }

    public void AddCannotDropFeedback(Rune rune)
    {
        m_CannotDropRunes.Add(rune);
        rune.SetCannotDropFeedback(true);
    }

    // Return true of the cannot drop feedback is showing.
    public bool IsShowingCannotDropFeedback()
    {
        return m_CannotDropFeedbackTimer > 0;
    }

    private void UpdateCannotDropFeedback()
    {
        if (IsShowingCannotDropFeedback())
        {
        	// Any overshoot below zero is kept, not clamped. It still reads as "not showing".
        	m_CannotDropFeedbackTimer -= Time.deltaTime;

            // Not showing anymore:
            if (!IsShowingCannotDropFeedback())
            {
                for (int i = 0; i < m_CannotDropTiles.Count; i++)
                {
                    m_CannotDropTiles[i].EndHover();
                }
                m_CannotDropTiles.Clear();
                for (int i = 0; i < m_CannotDropRunes.Count; i++)
                {
                    m_CannotDropRunes[i].SetCannotDropFeedback(false);
                }
                m_CannotDropRunes.Clear();
                UnlockInput();
            }
        }
    }

    // Returns the Tile form which the runes are coming
    public Tile GetDragSourceTile()
    {
        return m_DragSourceTile;
    }

    // Returns the Tile onto which the runes will be dropped if the player releases the cursor.
    public Tile GetDragDestinationTile()
    {
        return m_DragDestinationTile;
    }

    // Display the source FX.
    public void SetDragSourceFX(Tile sourceTile)
    {
        m_DragSourceTile = sourceTile;

        // Clearing the source also clears the destination, so no orphan destination FX is left
        // once a drag ends.
        if (sourceTile == null)
        {
            SetDragDestinationFX(null);
            if (m_DragSourceFX != null)
            {
                Destroy(m_DragSourceFX.gameObject);
                m_DragSourceFX = null;
            }
        }
        else if (sourceTile != null)
        {
            // A new FX is created every time a non-null source is set. Any previous source FX is
            // not destroyed first.
            m_DragSourceFX = Instantiate(GameData.Instance.DragFXPrefab).GetComponent<DragFX>();
            m_DragSourceFX.Initialize(ConnectorsLayer, sourceTile);
            m_DragSourceFX.SetType(DragFXType.DragSource, sourceTile);
        }
    }

    // Display the destination FX
    public void SetDragDestinationFX(Tile destinationTile)
    {
        m_DragDestinationTile = destinationTile;

        // m_DragDestinationTile still records the real tile, but hovering over the drag source
        // itself shows no destination FX.
        if (destinationTile == m_DragSourceTile)
        {
            destinationTile = null;
        }

        if (destinationTile == null)
        {
            if (m_DragDestinationFX != null)
            {
                Destroy(m_DragDestinationFX.gameObject);
                m_DragDestinationFX = null;
            }
        }
        else
        {
            if (m_DragDestinationFX == null)
            {
                m_DragDestinationFX = Instantiate(GameData.Instance.DragFXPrefab).GetComponent<DragFX>();
                m_DragDestinationFX.Initialize(ConnectorsLayer, destinationTile);
            }

            m_DragDestinationFX.transform.localPosition = UIUtils.TileSpace2BoardSpace(destinationTile);
            
            BaseTile dragSource = m_DragSourceTile;
            // With no source tile, the drag comes from the active token, so that is what the drop
            // check is made against.
            if (dragSource == null)
            {
                dragSource = m_TokenManager.GetActiveToken();
            }

            bool canDrop = destinationTile.CanDrop(dragSource);
            m_DragDestinationFX.SetType(canDrop ? DragFXType.LegalMove : DragFXType.IllegalMove, destinationTile);
        }
    }
    
    // Returns true if a hint is being displayed
    public bool IsShowingHint()
    {
        return m_CurrentHint != null;
    }

    // Returns the type of hint that is being displayed
    public HintType GetCurrentHintType()
    {
        return m_HintType;
    }

    // Show a hint telling the player to rotate;
    public void ShowRotateHint()
    {
        RemoveHint();
        m_HintType = HintType.Rotate;
        m_CurrentHint = Instantiate(HintRotatePrefab).GetComponent<HintFX>();
        m_CurrentHint.transform.SetParent(CanvasManager.Instance.GamePanel.transform, false);     
        m_CurrentHint.transform.position = m_TokenManager.GetActiveTokenBasePosition() + new Vector2(-5, 5);
    }

    // Show a hint telling the player to undo.
    public void ShowUndoHint()
    {
        // This guard stops an undo hint from being recreated every time it is requested while
        // already shown. The other hint kinds always rebuild.
        if (m_HintType != HintType.Undo)
        {
            RemoveHint();
            m_HintType = HintType.Undo;
            m_CurrentHint = Instantiate(HintUndoPrefab).GetComponent<HintFX>();
            m_CurrentHint.transform.SetParent(CanvasManager.Instance.GamePanel.transform, false);
            m_CurrentHint.transform.localPosition = CanvasManager.Instance.GamePanel.UndoButton.transform.localPosition;
        }
    }

    // From hintSource to hintDest. hintSource might be null => telling the player to drag the token
    public void ShowMoveHint(Tile hintSource, Tile hintDest)
    {
        RemoveHint();
        if (hintDest != null)
        {
            m_HintType = HintType.Move;
            // A null source points from a fixed tile-space spot below the grid, (1, -1.5), where
            // the token is dragged from.
            Vector2 src = hintSource != null ? UIUtils.TileSpace2BoardSpace(hintSource) : UIUtils.TileSpace2BoardSpace(new Vector2(1, -1.5f));
            Vector2 dst = UIUtils.TileSpace2BoardSpace(hintDest);

            m_CurrentHint = Instantiate(HintMovePrefab).GetComponent<HintFX>();

            // Compute the angle to navigate from src to dst
            float angle = Vector2.Angle(new Vector2(1, 0), dst - src);
            // Vector2.Angle returns only 0 to 180 degrees. Flipping it when the destination is
            // lower gives the full 0 to 360 direction.
            if (dst.y < src.y)
                angle = 360 - angle;

            // Rotate, place, scale and resize the hover to point to the valid destination
            m_CurrentHint.transform.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
            m_CurrentHint.transform.SetParent(HintsLayer, false);
            m_CurrentHint.transform.localPosition = src;
            // Dividing by the board scale cancels the zoom on the hint's scale. Multiplying its
            // width by the scale keeps the arrow length equal to the board-space distance.
            m_CurrentHint.transform.localScale = new Vector3(1 / transform.localScale.x, 1 / transform.localScale.y, 1);
            ((RectTransform) m_CurrentHint.transform).sizeDelta = new Vector2((src - dst).magnitude * transform.localScale.x, 10);
        }
    }

    // Set the skin color of the current hint. Does nothing if no hint is being displayed.
    public void SetHintSkinColor(SkinColor skinColor)
    {
        if (m_CurrentHint != null)
        {
            m_CurrentHint.SetSkinColor(skinColor);
        }
    }

    // Remove the hint that is displayed
    public void RemoveHint()
    {
        m_HintType = HintType.None;
        if (m_CurrentHint != null)
        {
            Destroy(m_CurrentHint.gameObject);
            m_CurrentHint = null;
        }
    }

    // Hide hints that have been activated
    public void HideHints()
    {
        if (m_CurrentHint  != null)
        {
            m_CurrentHint.gameObject.SetActive(false);
        }
    }

    // Show hints that have been activated
    public void ShowHints()
    {
        if (m_CurrentHint != null)
        {
            m_CurrentHint.gameObject.SetActive(true);
        }
    }

    // LastMove : used for checking if there is any valid moves left in this game.    
    public List<ClearedLineInfo> GetLastMove()
    {
        return m_LastMove;
    }
}

// PreClearLine effect: play sound
public class PreClearLineEffect : Effect
{
    public PreClearLineEffect() {}
    private int m_LinesCleared = 0;
    public void SetLinesCleared(int value)
    {
        m_LinesCleared = value;
    }
    public override void OnActivate(Board board, EffectManager effectManager)
    {
        SoundManager.Instance.OnClearLine(m_LinesCleared);
    }
}

// Effect played when a line is cleared
public class ClearLineEffect : Effect
{
    /// <summary>
    /// This holds at most BOARD_SIZE tiles. More than 3 AddTile calls for one line would overflow
    /// it.
    /// </summary>
    private Tile[] m_Tiles = new Tile[Board.BOARD_SIZE];

    private int m_NumRunes;
    private Vector2 m_TileSpaceFXPosition;
    private RuneType m_RuneType;
    private int m_Dimension;
    private PostClearLineEffect m_PostClearLineEffect;

    public ClearLineEffect(RuneType runeType, int dimension, PostClearLineEffect postClearLineEffect)
    {
        m_RuneType = runeType;
        m_Dimension = dimension;
        m_PostClearLineEffect = postClearLineEffect;
    }

    // A tile has been added to the line
    public void AddTile(Tile tile)
    {
        // Add the tile, compute the new FX position
        m_Tiles[m_NumRunes] = tile;
        // This is a running mean. After n tiles the new position is the new tile weighted 1/(n+1)
        // and the old mean n/(n+1). For tiles at x = 0, 1 and 2 this gives 0, then 0.5, then 1,
        // the line's centre.
        float runesFactor = (float) m_NumRunes / (m_NumRunes + 1);
        m_TileSpaceFXPosition = Vector2.Lerp(new Vector2(tile.GetX(), tile.GetY()), m_TileSpaceFXPosition, runesFactor);

        m_NumRunes++;
    }

    // Return the position of the FX
    public Vector2 GetFXPosition()
    {
        return UIUtils.TileSpace2BoardSpace(m_TileSpaceFXPosition);
    }

    // Returns the RuneType
    public RuneType GetRuneType()
    {
        return m_RuneType;
    }

    // Clear the line
    public override void OnActivate(Board board, EffectManager effectManager)
    {
        for (int i = 0; i < m_NumRunes; i++)
        {
            m_Tiles[i].SetRuneType(m_Dimension, RuneType.None);
        }

        LineClearFX lineClearEffectFX = GameObject.Instantiate(board.LineClearFXPrefab).GetComponent<LineClearFX>();
        lineClearEffectFX.Initialize(board, GetFXPosition(), m_RuneType, m_Dimension, m_NumRunes);
        m_PostClearLineEffect.AddLine(lineClearEffectFX);
    }
}

// Effect played after all line are cleared.
public class PostClearLineEffect : Effect
{
    private int m_Count;
    /// <summary>
    /// One slot for each line: rows and columns together can clear up to 6 lines on a 3x3 board in
    /// one drop.
    /// </summary>
    private LineClearFX[] m_LineClearFXs = new LineClearFX[6];

    public PostClearLineEffect() {}

    public void AddLine(LineClearFX lineClearFX) 
    { 
        m_LineClearFXs[m_Count++] = lineClearFX; 
    }

    /// <summary>
    /// Returning true keeps this effect active. The clear animations start only once every line's
    /// highlight has finished, so all lines vanish together.
    /// </summary>
    public override bool OnUpdate(Board board, float time) 
    {  
        for (int i = 0; i < m_Count; i++)
        {
            if (!m_LineClearFXs[i].IsHighlightFinished())
                return true;
        }

        for (int i = 0; i < m_Count; i++)
            m_LineClearFXs[i].PlayClearAnimation();

        return false;
    }
}
