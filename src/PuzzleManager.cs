/*
 * Runs each puzzle's lifecycle as a timed state machine advanced by OnUpdate. From the constructor
 * it waits, builds the puzzle, shows the UI and plays; once the board clears it deconstructs,
 * opens the end panel and idles until OnNextPuzzle or the ad path starts the cycle again. Puzzle
 * data comes from the training list, or from an AsyncPuzzleGenerator whose callback OnUpdate
 * polls. Drop and undo callbacks keep m_MovesDone in order, and GetCurrentMove compares it with
 * the stored solutions to pick the hint UpdateHint shows. While a tutorial is open, input is
 * locked and all other per-frame work stops until its last page is dismissed.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System.Collections.Generic;

public class PuzzleManager
{
    /// <summary>
    /// Seconds of play, counted in m_PuzzleTimer, before a Delayed-mode puzzle starts showing
    /// hints.
    /// </summary>
    private const float DELAYED_HINT_SECONDS = 25f;

    /// <summary>
    /// Each waiting state runs its step in the OnUpdate switch once m_WaitTime counts down to zero;
    /// Playing and WaitingForNextLevel have no timed step.
    /// </summary>
    private enum State { Playing, WaitingForDeconstruct, WaitingForMenuPanel, WaitingForNextLevel, WaitingForCameraOut, WaitingForCameraIn, WaitingForPlaying, WaitingForAdToStart }

    private State m_State;
    private GamePanel m_GamePanel;
    private TokenManager m_TokenManager;
    private PuzzleInfo m_PuzzleInfo;
    /// <summary>
    /// Countdown in seconds until the current waiting state's step runs.
    /// </summary>
    private float m_WaitTime;
    /// <summary>
    /// Number of drops that left an undo hint; OnPreUndo removes the hint only once that many undos
    /// are made.
    /// </summary>
    private int m_StackedUndo;
    private float m_PuzzleTimer;
    /// <summary>
    /// Set once the board reports ready while Playing; the first hint, the puzzle timer and
    /// menu-close hints wait for it, and each setup clears it.
    /// </summary>
    private bool m_BoardReady;
    /// <summary>
    /// Whether the current setup locked board input, so it is unlocked when the board becomes
    /// ready.
    /// </summary>
    private bool m_LockInput;

    private AsyncPuzzleGenerator m_AsyncPuzzleGenerator;
    /// <summary>
    /// The lockInput requested for a pending generated puzzle, applied once the puzzle arrives.
    /// </summary>
    private bool m_AsyncLockInput;

    /// <summary>
    /// Moves made so far on this puzzle, in order; entry j is compared with solution move j and
    /// with Tokens[j].
    /// </summary>
    private List<PuzzleSolution.Move> m_MovesDone = new List<PuzzleSolution.Move>();

    /// <summary>
    /// Index of the tutorial page shown, or -1 when no tutorial is open.
    /// </summary>
    private int m_TutorialIndex = -1;

    public PuzzleManager(GamePanel gamePanel, TokenManager tokenManager, Board board)
    {
        m_GamePanel = gamePanel;
        m_TokenManager = tokenManager;
        // Input stays locked, and after 3 seconds the WaitingForCameraIn step builds the first
        // puzzle.
        board.LockInput();
        m_WaitTime = 3f;
        m_State = State.WaitingForCameraIn;
    }

    public void OnGameStart()
    {
        GameInfo.Instance.OnPuzzleStart();
        m_GamePanel.PlayPuzzleNumberAnimation(GameInfo.Instance.GetCurrentPuzzleIndex(), true);
    }

    public void OnUpdate(Board board)
    {
        // An open tutorial only advances on a key press, and the early return skips timers, hints
        // and state steps.
        if (m_TutorialIndex != -1)
        {
            if (Input.anyKeyDown && m_GamePanel.TutorialPanel.IsAcceptingInput())
            {
                SetupTutorial(board);
                SoundManager.Instance.OnButtonPress();
            }
            return;
        }

        // While a generated puzzle is pending nothing else runs; the callback only stores
        // m_PuzzleInfo, and the setup is finished here in the update.
        if (m_AsyncPuzzleGenerator != null)
        {
            if (m_PuzzleInfo != null)
            {
                PostSetupPuzzleInternal(board, m_AsyncLockInput);
                m_AsyncPuzzleGenerator = null;
                m_AsyncLockInput = false;
            }
            return;
        }

        // The board counts as ready once in Playing, built and not covered by the tutorial; the
        // first hint is shown at that moment.
        if (!m_BoardReady && m_State == State.Playing && board.IsReady() && !m_GamePanel.TutorialPanel.IsOpened())
        {
            m_BoardReady = true;
            UpdateHint(board, false);
            if (m_LockInput)
            {
                board.UnlockInput();
            }
        }

        if (m_BoardReady && !m_GamePanel.IsMenuOpened())
        {
            // The timer only runs while the menu is closed, so delayed hints count play time only.
            m_PuzzleTimer += Time.deltaTime;
        }

        // Past the delay, a Delayed-mode hint is refreshed on every frame in which none is
        // showing.
        if (!board.IsShowingHint() && m_PuzzleInfo != null && m_PuzzleInfo.HintMode == HintMode.Delayed && m_BoardReady && m_PuzzleTimer > DELAYED_HINT_SECONDS)
        {
            UpdateHint(board, false);
        }

        // After the countdown ends, updates stop here except in WaitingForNextLevel, so each timed
        // step, including the ad request, runs only once.
        if (m_WaitTime <= 0f && m_State != State.WaitingForNextLevel)
        {
            return;
        }

        m_WaitTime -= Time.deltaTime;

        if (m_WaitTime <= 0f)
        {
            switch (m_State)
            {
                case State.WaitingForDeconstruct:
                    // Deconstruction gets 1.5 seconds before the end panel opens.
                    m_WaitTime = 1.5f;
                    board.Deconstruct();
                    m_State = State.WaitingForMenuPanel;
                break;

                case State.WaitingForMenuPanel:
                    CanvasManager.Instance.EndGamePanel.Open();
                    m_State = State.WaitingForNextLevel;
                break;

                case State.WaitingForNextLevel:
                break;

                case State.WaitingForCameraOut:
                    // Clears the puzzle data; 0.3 seconds later the WaitingForCameraIn step builds
                    // the next puzzle.
                    NextPuzzle();
                    m_State = State.WaitingForCameraIn;
                    m_WaitTime = 0.3f;
                break;

                case State.WaitingForCameraIn:
                    SetupPuzzle(board, true);
                    board.UnlockInput();
                    m_State = State.WaitingForPlaying;
                    m_WaitTime = 0.5f;
                break;

                case State.WaitingForPlaying:
                    SetUIVisible(true);
                    m_State = State.Playing;
                break;

                case State.WaitingForAdToStart:
                    // If no ad is ready the flow goes on as if it had failed, so the next puzzle
                    // still starts.
                    if (Advertisement.IsReady())
                    { 
                        Advertisement.Show("video", new ShowOptions { resultCallback = OnAdCompleted });
                    }
                    else
                    {
                        OnAdCompleted(ShowResult.Failed);
                    }
                break;

                default:
                break;
            }
        }
    }

    public void OnShowAd()
    {
        // After 1.75 seconds the ad state tries to show the video.
        m_WaitTime = 1.75f;
        m_State = State.WaitingForAdToStart;
    }

    private void OnAdCompleted(ShowResult result)
    {
        // The result is not inspected: completed, skipped and failed ads all lead to the next
        // puzzle with a quick transition.
        GameInfo.Instance.ResetAdTimer();
        OnNextPuzzle(true);
    }

    private void SetUIVisible(bool visible)
    {
        m_GamePanel.SetAllUIVisible(visible, false);
    }

    private void NextPuzzle()
    {
        // With null puzzle data, UpdateHint removes hints until a new puzzle is set.
        m_PuzzleInfo = null;
        m_GamePanel.OnNextPuzzle();
    }

    public bool IsPuzzleComplete()
    {
        // True from the clearing drop until OnNextPuzzle moves on.
        return m_State == State.WaitingForDeconstruct || m_State == State.WaitingForMenuPanel || m_State == State.WaitingForNextLevel;
    }

    public void OnNextPuzzle(bool quickTransition)
    {
        // A quick transition waits 3 seconds before the camera-out step instead of 4.
        m_WaitTime = quickTransition ? 3f : 4f;
        m_State = State.WaitingForCameraOut;
        GameInfo.Instance.OnPuzzleStart();
        m_GamePanel.PlayPuzzleNumberAnimation(GameInfo.Instance.GetCurrentPuzzleIndex(), quickTransition);
    }

    public void OnTokenRotate(Board board)
    {
        UpdateHint(board, true);
    }

    public void OnPreDrop(Board board, Tile source, Tile dest)
    {
        // A drop with no source tile records a move that has only a destination; the rotation flag
        // is read from the active token at drop time.
        if (source != null)
        {
            m_MovesDone.Add(new PuzzleSolution.Move(m_TokenManager.GetActiveToken().IsRotated(), source.GetTileIndex(), dest.GetTileIndex()));
        }
        else
        {
            m_MovesDone.Add(new PuzzleSolution.Move(m_TokenManager.GetActiveToken().IsRotated(), dest.GetTileIndex()));
        }
    }

    public void OnPostDrop(Board board, Tile source, Tile dest)
    {
        // The hint is refreshed first, so the undo check below sees the hint this drop left.
        UpdateHint(board, false);

        if (board.GetCurrentHintType() == HintType.Undo)
        {
            // Example: two drops in a row that stray from every solution leave m_StackedUndo at 2.
            m_StackedUndo++;
        }

        // Stuck is tested before cleared, and IsStuck itself requires an uncleared board.
        if (IsStuck(board))
        {
            m_GamePanel.SetHighlightUndo(true);
        }
        else if (board.IsCleared())
        {
            GameInfo.Instance.OnPuzzleEnd();
            m_WaitTime = 1.5f;
            m_State = State.WaitingForDeconstruct;
            SetUIVisible(false);
            SoundManager.Instance.OnPuzzleComplete();
        }
    }

    private bool IsStuck(Board board)
    {
        // Unused token slots are set to RuneType.None at setup, so a None active token while runes
        // remain on the board means no move can finish it.
        return !board.IsCleared() && m_TokenManager.GetActiveToken().GetFlipRuneType(0) == RuneType.None;
    }

    public void OnPreUndo(Board board)
    {
        // Expects at least one recorded move; RemoveAt throws on an empty list.
        m_MovesDone.RemoveAt(m_MovesDone.Count - 1);

        // At zero there is no decrement and the hint is removed; otherwise the count drops and the
        // hint goes only when it reaches zero. With 2 stacked, the first undo keeps the hint and
        // the second removes it.
        if (m_StackedUndo == 0 || --m_StackedUndo == 0)
        {
            board.RemoveHint();
        }
    }

    public void OnPostUndo(Board board)
    {
        UpdateHint(board, false);
    }

    public void OnUseHint(Board board)
    {
        UpdateHint(board, false);
    }

    public PuzzleInfo GetPuzzleInfo()
    {
        return m_PuzzleInfo;
    }

    public void OnMenuOpen(Board board)
    {
        board.RemoveHint();
    }

    public void OnMenuClose(Board board)
    {
        // Before the board is ready no hint is shown, matching the first-hint rule in OnUpdate.
        if (m_BoardReady)
        {
            UpdateHint(board, false);
        }
    }

    public void SetupPuzzle(Board board, bool lockInput)
    {
        GameInfo gameInfo = GameInfo.Instance;
        int puzzleIndex = gameInfo.GetCurrentPuzzleIndex();

        // A tutorial still open from the previous puzzle is closed before the new setup.
        if (m_TutorialIndex != -1)
        {
            m_TutorialIndex = -1;
            board.UnlockInput();
            m_TokenManager.UnpauseAnimation();
            m_GamePanel.TutorialPanel.Close(true);
        }

        // Indices below the training count use fixed puzzles set up at once; higher indices are
        // generated.
        if (puzzleIndex < gameInfo.TrainingPuzzles.Count)
        {
            m_PuzzleInfo = gameInfo.TrainingPuzzles[puzzleIndex];
            PostSetupPuzzleInternal(board, lockInput);
        }
        else
        {
            if (m_AsyncPuzzleGenerator != null)
            {
                // A pending generation is cancelled so its result can't replace the new one.
                m_AsyncPuzzleGenerator.Cancel();
            }
            // Null puzzle data is what OnUpdate waits on until OnPuzzleGenerated fills it.
            m_PuzzleInfo = null;
            m_AsyncLockInput = lockInput;
            m_AsyncPuzzleGenerator = new AsyncPuzzleGenerator(gameInfo.RandomPuzzleSettings, gameInfo.GetCurrentPuzzleIndex(), OnPuzzleGenerated);
        }
    }

    private void OnPuzzleGenerated(PuzzleInfo puzzleInfo)
    {
        m_PuzzleInfo = puzzleInfo;
    }

    private void PostSetupPuzzleInternal(Board board, bool lockInput)
    {
        board.SetTurnEnabled(!m_PuzzleInfo.DisableTurn);
        board.SetDragEnabled(!m_PuzzleInfo.DisableDrag);

        // With the menu open, the board switches straight to the new layout instead of being
        // constructed.
        if (!m_GamePanel.IsMenuOpened())
        {
            board.Construct(m_PuzzleInfo.BoardShape, m_PuzzleInfo.HRunes, m_PuzzleInfo.VRunes, false);
        }
        else
        {
            board.SwitchTo(m_PuzzleInfo.BoardShape, m_PuzzleInfo.HRunes, m_PuzzleInfo.VRunes);
        }

        List<PuzzleInfo.TokenInfo> tokens = m_PuzzleInfo.Tokens;

        float activeRuneDelay = m_GamePanel.IsMenuOpened() ? 0f : 0.4f;
        float inactiveRuneDelay = m_GamePanel.IsMenuOpened() ? 0f : 0.5f;

        for (int i = 0; i < tokens.Count; i++)
        {
            m_TokenManager.SetInitialToken(i, tokens[i].HorizontalRuneType, tokens[i].VerticalRuneType);

            if (!m_GamePanel.IsMenuOpened())
            {
                activeRuneDelay += 0.2f;
                inactiveRuneDelay += 0.2f;
            }
        }

        // Token slots beyond the puzzle's tokens are cleared to None, which IsStuck relies on.
        for (int i = tokens.Count; i < m_TokenManager.GetNumTokens(); i++)
        {
            m_TokenManager.SetForcedToken(i, RuneType.None, RuneType.None);
        }

        m_TokenManager.StartAnimation(false, 0.8f);

        m_TokenManager.Reset(board);
        m_GamePanel.SetHighlightUndo(false);

        board.RemoveHint();

        // A lock still held for the previous setup, whose board never got ready (another puzzle
        // was chosen in the menu first), is given back before it is forgotten.
        if (m_LockInput && !m_BoardReady)
        {
            board.UnlockInput();
        }

        m_LockInput = lockInput;

        if (m_LockInput)
        {
            board.LockInput();
        }

        // Per-puzzle progress starts over: no moves, no stacked undos, and a timer at zero until
        // the board is ready again.
        m_BoardReady = false;
        m_PuzzleTimer = 0f;
        m_MovesDone.Clear();
        m_StackedUndo = 0;

        // Opens the first tutorial page when the puzzle has tutorial strings.
        SetupTutorial(board);
    }

    private void SetupTutorial(Board board)
    {
        if (m_TutorialIndex == -1)
        {
            m_TutorialIndex = (m_PuzzleInfo.TutorialStrings != null && m_PuzzleInfo.TutorialStrings.Length > 0) ? 0 : -1;

            if (m_TutorialIndex != -1)
            {
                board.LockInput();
                m_TokenManager.PauseAnimation();
                m_GamePanel.TutorialPanel.Open(m_PuzzleInfo.TutorialStrings[m_TutorialIndex]);
            }
        }
        else
        {
            // Example with three strings: index 0 opens, key presses move to 1 and then 2, and the
            // next press closes the panel since 2 is the last index.
            if (m_TutorialIndex >= m_PuzzleInfo.TutorialStrings.Length - 1)
            {
                m_TutorialIndex = -1;
                board.UnlockInput();
                m_TokenManager.UnpauseAnimation();
                m_GamePanel.TutorialPanel.Close(false);
            }
            else
            {
                m_GamePanel.TutorialPanel.SwitchText(m_PuzzleInfo.TutorialStrings[++m_TutorialIndex]);
            }
        }
    }

    private void UpdateHint(Board board, bool hasRotated)
    {
        // With no puzzle, a cleared board or an open menu, the hint is removed.
        if (m_PuzzleInfo == null || board.IsCleared() || m_GamePanel.IsMenuOpened())
        {
            board.RemoveHint();
            return;
        }

        if (IsStuck(board))
        {
            board.ShowUndoHint();
            return;
        }

        int numCorrectMoves;
        PuzzleSolution.Move move = GetCurrentMove(out numCorrectMoves);

        if (IsHintAvailableForMove(numCorrectMoves))
        {
            Token token = m_TokenManager.GetActiveToken();
            // A token whose two runes differ shows which way it faces, so its orientation matters
            // to the hint.
            bool isAsymmetrical = token.GetFlipRuneType(0) != token.GetFlipRuneType(1);

            // An invalid move means the moves made match no solution, so an undo is hinted.
            if (!move.IsValid())
            {
                board.ShowUndoHint();
            }
            else if (ShouldRotate(move))
            {
                board.ShowRotateHint();
            }
            else if (isAsymmetrical || !hasRotated)
            {
                board.ShowMoveHint(GetHintSourceTile(board, move), GetHintDestinationTile(board, move));
            }
        }
        else
        {
            board.RemoveHint();
        }
    }

    private bool IsHintAvailableForMove(int numCorrectMoves)
    {
        // Manual shows a hint only while fewer correct moves are made than the hints activated.
        return m_PuzzleInfo.HintMode == HintMode.Immediate || 
               (m_PuzzleInfo.HintMode == HintMode.Delayed && m_BoardReady && m_PuzzleTimer > DELAYED_HINT_SECONDS) ||
               (m_PuzzleInfo.HintMode == HintMode.Manual && numCorrectMoves < GameInfo.Instance.GetActivatedHints());
    }

    private bool ShouldRotate(PuzzleSolution.Move move)
    {
        Token token = m_TokenManager.GetActiveToken();
        if (token.GetFlipRuneType(0) != token.GetFlipRuneType(1))
        {
            // Orientation is inferred by comparing the first rune with the horizontal rune of the
            // token info for the next move. Example: with H = A, V = B and a first flip rune of B,
            // rotated is true.
            bool rotated = token.GetFlipRuneType(0) != m_PuzzleInfo.Tokens[m_MovesDone.Count].HorizontalRuneType;
            if (rotated != move.Rotate)
            {
                return true;
            }
        }

        return false;
    }

    private Tile GetHintSourceTile(Board board, PuzzleSolution.Move move)
    {
        // Tile indices are row-major. For example, with BOARD_SIZE 3, index 5 is x 2, y 1.
        int x = move.SourceTile % Board.BOARD_SIZE;
        int y = move.SourceTile / Board.BOARD_SIZE;
        return board.GetTileAt(x, y);
    }

    private Tile GetHintDestinationTile(Board board, PuzzleSolution.Move move)
    {
        int x = move.DestTile % Board.BOARD_SIZE;
        int y = move.DestTile / Board.BOARD_SIZE;
        return board.GetTileAt(x, y);
    }

    /// <summary>
    /// Returns the next move of the first solution whose opening matches every move made, or an
    /// invalid move if none does. numCorrectMoves is the longest matched opening among solutions
    /// still longer than the moves made.
    /// </summary>
    private PuzzleSolution.Move GetCurrentMove(out int numCorrectMoves)
    {
        numCorrectMoves = 0;

        if (m_PuzzleInfo == null)
        {
            return new PuzzleSolution.Move(false, -1);
        }

        for (int i = 0; i < m_PuzzleInfo.Solutions.Count; i++)
        {
            PuzzleSolution solution = m_PuzzleInfo.Solutions[i];

            // Solutions no longer than the moves already made have no next move to hint and are
            // skipped.
            if (m_MovesDone.Count >= solution.Moves.Count)
            {
                continue;
            }

            bool alreadyFound = true;

            for (int j = 0; j < m_MovesDone.Count && alreadyFound; j++)
            {
                // Whether token j's two runes differ is passed to Equals along with the move.
                bool isTokenAsymmetrical = m_PuzzleInfo.Tokens[j].HorizontalRuneType != m_PuzzleInfo.Tokens[j].VerticalRuneType;
                if (!solution.Moves[j].Equals(m_MovesDone[j], isTokenAsymmetrical))
                {
                    alreadyFound = false;
                }
                else
                {
                    // Example: with 2 moves made, a solution matching only the first sets this to
                    // 1, and one matching both sets it to 2.
                    numCorrectMoves = Mathf.Max(numCorrectMoves, j + 1);
                }
            }

            if (alreadyFound)
            {
                return solution.Moves[m_MovesDone.Count];
            }
        }

        return new PuzzleSolution.Move(false, -1);
    }
}
