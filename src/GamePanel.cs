/*
 * Runs the in-game HUD. Prepare builds the TokenManager and PuzzleManager and wires them to the
 * board. Open starts the game, and Update ticks both managers every frame. Board events such as
 * token rotation, drops and undo are forwarded to the undo button and the puzzle manager. The
 * panel gates the undo, hint and menu buttons through its UI-visible and menu-open flags. It fades
 * a darkener behind the undo button while undo is highlighted, and keeps the mission timer and
 * time-attack progress text in sync. Prepare must run before Open and the menu handlers, which use
 * the managers it creates.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI for everything related to the game panel: timers, undo button, puzzle text, and more.
/// </summary>
public class GamePanel : MonoBehaviour
{
    public UndoButton	 UndoButton;
    public HintButton	 HintButton;
    public MenuButton	 MenuButton;
    public Image		 UndoDarkener;
    public Text			 PuzzleNumberText;
    public LocalizedText MissionText;
    public RoundedCornersRect MissionLine;
    public LocalizedText MissionInfoText;
    public Text			 TimerText;
    public Text			 ProgressionText;

    public Token[]				  PuzzleModeTokens;
    public Animator				  PuzzleInfoAnimator;
    public Board				  Board;
    public TutorialPanel		  TutorialPanel;
    public GameObject			  SpecialTutorialPanel;

    private TokenManager		  m_TokenManager;
    private PuzzleManager		  m_PuzzleManager;

    /// <summary>
    /// While true, Update fades the darkener in and moves the undo button in front of it.
    /// </summary>
    private bool				  m_HighlightUndo;
    /// <summary>
    /// SmoothDamp velocity state for the darkener alpha, carried across frames.
    /// </summary>
    private float				  m_UndoDarkenerAlphaVelocity;

    /// <summary>
    /// Read by BaseButton.SetInteractable, so buttons under this panel stay non-interactable while
    /// this is false.
    /// </summary>
    private bool				  m_UIVisible;
    private bool				  m_MenuOpened;

    // Time attack
    private int					  m_TimeAttackMins;
    /// <summary>
    /// Last displayed timer and progress values; -1 means nothing shown, so the next real value
    /// always differs and triggers a text update.
    /// </summary>
    private int					  m_TimeAttackSecs;
    private int					  m_TimeAttackPuzzleCurrent;
    private int					  m_TimeAttackPuzzleTotal;
    /// <summary>
    /// Mission last seen by UpdateTimeAttackInfo; null when there is none, it isn't in progress, or
    /// the puzzle is complete.
    /// </summary>
    private MissionInfo			  m_CurrentMission;


    private void Awake()
    {
        if (!GameInfo.Instance.IsInitialized())
        {
            // Prevent UI from flashing when loading the Main scene by disabling
            // this panel. Do this in Awake since GameInfo's initialization happens in Start.
            gameObject.SetActive(false);
        }
    }

    public void Prepare()
    {
        gameObject.SetActive(true);

        m_TokenManager = new TokenManager(PuzzleModeTokens, UndoButton);
        Board.Initialize(m_TokenManager);
        MenuButton.OnBoardCreated();

        m_PuzzleManager = new PuzzleManager(this, m_TokenManager, Board);
        // Starts with every control non-interactable until SetAllUIVisible(true) is called.
        SetAllUIVisible(false, true);

        m_HighlightUndo = false;
        UndoDarkener.color = UndoDarkener.color.SetAlpha(0.0f);

        TimerText.enabled = false;
        ProgressionText.enabled = false;

        // The panel is left inactive until Open.
        gameObject.SetActive(false);
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Uses the manager created in Prepare, so calling Open before Prepare throws.
        m_PuzzleManager.OnGameStart();
        MusicManager.Instance.OnStartMusic();
    }

    public void OnDisable()
    {
        // Only PlayPuzzleNumberAnimation reactivates the puzzle info banner, so it stays hidden
        // after re-enabling until the next puzzle announcement.
        PuzzleInfoAnimator.gameObject.SetActive(false);
    }
 
    public void SetHighlightUndo(bool highlightUndo)
    { 
        // Acts only on a change, so repeated calls with the same value don't pause or unpause the
        // music again.
        if (highlightUndo != m_HighlightUndo)
        {
            m_HighlightUndo	= highlightUndo;
            // While highlighted, the darkener catches raycasts and blocks clicks on what lies
            // behind it; Update moves the undo button above it.
            UndoDarkener.raycastTarget = m_HighlightUndo;
            Board.SetHintSkinColor(m_HighlightUndo ? SkinColor.HintHighlighted : SkinColor.Hint);

            if (m_HighlightUndo)
            {
                MusicManager.Instance.OnPause(0.1f, 1.0f);
            }
            else
            {
                MusicManager.Instance.OnUnpause(0.1f);
            }

            // The special tutorial panel opens only when highlighting starts on a board with only
            // incomplete lines, and closes whenever highlighting ends. Starting the highlight on
            // any other board leaves it as it was.
            if (m_HighlightUndo && Board.HasOnlyIncompleteLines())
            {
                SpecialTutorialPanel.SetActive(true);
            }
            else if (!m_HighlightUndo)
            {
                SpecialTutorialPanel.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Indicates whether or not undo white screen is active.
    /// </summary>
    public bool IsHighlightUndo()
    {
        return m_HighlightUndo;
    }

    /// <summary>
    /// Gets the alpha of the white undo screen.
    /// </summary>
    public float GetDarkenerAlpha()
    {
        if (gameObject.activeInHierarchy)
        {
            // With Update driving the alpha toward 0.7, this reaches about 1.75 at full fade; an
            // alpha of 0.2 gives 0.5. Returns 0 while the panel is inactive in the hierarchy.
            return UndoDarkener.color.a / 0.4f;
        }
        return 0.0f;
    }

    public void OnPreUndo()
    {
        // Null until Prepare runs, so undo events before that are ignored.
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnPreUndo(Board);
        }
    }

    public void OnPostUndo()
    {
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnPostUndo(Board);
        }
    }
    public void PlayPuzzleNumberAnimation(int puzzleIndex, bool first)
    {
        MissionInfo missionInfo = GameInfo.Instance.GetCurrentMission();
        // The displayed number is one-based: index 0 shows "1".
        PuzzleNumberText.text	= (puzzleIndex + 1).ToString();
        // The mission header, line and info appear only when a current mission exists.
        MissionText.text		= missionInfo != null ? "%Mission" : string.Empty;
        MissionLine.enabled     = missionInfo != null;
        MissionInfoText.text    = missionInfo != null ? missionInfo.ToStringGamePanel() : string.Empty;

		// Colors for custom skins
		int activeSkinIndex = GameInfo.Instance.GetActiveSkinIndex();
        // Pink and Pink2 skins get green mission text; every other skin uses the default color.
        SkinColor skinColor = (activeSkinIndex == (int)BuildSkinIndex.Pink || activeSkinIndex == (int)BuildSkinIndex.Pink2) ? SkinColor.Green : SkinColor.Default;
		MissionText.SetSkinColor(skinColor);
		MissionLine.SetSkinColor(skinColor);
		MissionInfoText.SetSkinColor(skinColor);
		

		// Custom information for the training puzzles
		if (puzzleIndex < GameInfo.Instance.TrainingPuzzles.Count)
        {
            // A training puzzle with a presentation string replaces the mission header and forces
            // the line on, even when no mission is active.
            PuzzleInfo trainingPuzzle = GameInfo.Instance.TrainingPuzzles[puzzleIndex];
            if (!string.IsNullOrEmpty(trainingPuzzle.PresentationString))
            {
                MissionText.text	= trainingPuzzle.PresentationString;
                MissionLine.enabled = true;
            }
        }

        PuzzleInfoAnimator.gameObject.SetActive(true);
        // Plays from time 0 on layer 0, so the banner restarts even if it is already playing; the
        // first puzzle uses its own clip.
        PuzzleInfoAnimator.Play(first ? "PuzzleInfoPanelFirst" : "PuzzleInfoPanel", 0, 0);
    }

    public void SetAllUIVisible(bool visible, bool immediate = false)
    {
        // Set before the calls below, because BaseButton.SetInteractable reads it through
        // IsUIVisible.
        m_UIVisible = visible;
        UndoButton.SetInteractable(!m_MenuOpened && visible);
        HintButton.SetInteractable(!m_MenuOpened && visible);
        // The menu button stays available while the menu is open, or when no tutorial is open; in
        // both cases only while the UI is visible.
        MenuButton.SetInteractable((!TutorialPanel.IsOpened() || m_MenuOpened) && visible);
    }

    public bool IsMenuOpened()
    {
        return m_MenuOpened;
    }

    /// <summary>
    /// Called from MenuButton when the navigation menu is opened.
    /// </summary>
    public void OnMenuOpen()
    {
        // Set first, so any SetAllUIVisible call while the menu is open keeps undo and hint
        // disabled.
        m_MenuOpened = true;
        UndoButton.SetInteractable(false);
        HintButton.SetInteractable(false);
        m_TokenManager.SetTokensVisible(false);
        m_PuzzleManager.OnMenuOpen(Board);
        Board.ZoomOut();
    }

    /// <summary>
    /// Called from MenuButton when the navigation menu is closed.
    /// </summary>
    public void OnMenuClose()
    {
        m_MenuOpened = false;
        // Doesn't check m_UIVisible itself, but BaseButton.SetInteractable still forces the
        // buttons off while the UI is hidden.
        UndoButton.SetInteractable(true);
        HintButton.SetInteractable(true);
        m_TokenManager.SetTokensVisible(true);
        m_PuzzleManager.OnMenuClose(Board);
        TutorialPanel.OnMenuClose();
        Board.ZoomIn();
    }

    public bool IsUIVisible()
    {
        return m_UIVisible;
    }

    public PuzzleManager GetPuzzleManager()
    {
        return m_PuzzleManager;
    }

    public void OnTokenRotate(Board board)
    {
        // The undo button is notified even before Prepare; only the puzzle manager call is
        // guarded.
        UndoButton.OnTokenRotate();
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnTokenRotate(board);
        }
    }

    public void OnPreDrop(Tile source, Tile dest)
    {
        UndoButton.OnPreDrop(source, dest);
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnPreDrop(Board, source, dest);
        }
    }

    public void OnPostDrop(Tile source, Tile dest)
    {       
        UndoButton.OnPostDrop();
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnPostDrop(Board, source, dest);
        }       
    }

    public void OnNextPuzzle()
    {
        HintButton.OnNextPuzzle(Board);
    }

    private void Update()
    {
        // Both managers exist only after Prepare, hence the null checks.
        if (m_PuzzleManager != null)
        {
            m_PuzzleManager.OnUpdate(Board);
        }
        if (m_TokenManager != null)
        {
            m_TokenManager.OnUpdate();
        }
        UpdateTimeAttackInfo();

		// Eases toward 0.7 alpha over about 0.2 s while undo is highlighted, and toward 0
		// otherwise.
		float targetAlpha = m_HighlightUndo ? 0.7f : 0.0f;
		float alpha = Mathf.SmoothDamp(UndoDarkener.color.a, targetAlpha, ref m_UndoDarkenerAlphaVelocity, 0.2f);
		UndoDarkener.color = UndoDarkener.color.SetAlpha(alpha);
		// Disabled below 0.01, so a faded-out darkener neither draws nor blocks input.
		UndoDarkener.enabled = alpha > 0.01f;

		// Make sure the undo button is in front of the darkener only when that's visible 
		// NOTE: Using SetSiblingIndex would be preferrable, but button animations will mess up when that's used...
		if (UndoDarkener.enabled && UndoButton.transform.GetSiblingIndex() == 0)
        {
            // The last sibling draws on top and index 0 draws behind the others; the index checks
            // keep the button from being reordered every frame.
            UndoButton.transform.SetAsLastSibling();
        }
        else if(!UndoDarkener.enabled && UndoButton.transform.GetSiblingIndex() != 0)
        {
            UndoButton.transform.SetAsFirstSibling();
        }
	}

    private void UpdateTimeAttackInfo()
    {
        MissionInfo missionInfo = GameInfo.Instance.GetCurrentMission();
        if (missionInfo != null)
		{
			// A mission that isn't in progress, or whose puzzle is complete, is treated as no
			// mission, which hides the timer and progression text.
			if(GameInfo.Instance.GetMissionStatus() != MissionStatus.InProgress || m_PuzzleManager.IsPuzzleComplete())
			{
				missionInfo = null;
			}
        }

        if (m_CurrentMission != missionInfo)
        {
            m_CurrentMission = missionInfo;

            if (missionInfo == null)
            {
                // Resets the caches to -1, so when a mission shows up again its first values
                // always refresh the texts.
                MissionInfoText.text           = string.Empty;
                m_TimeAttackMins               = -1;
                m_TimeAttackSecs               = -1;
                m_TimeAttackPuzzleCurrent      = -1;
                m_TimeAttackPuzzleTotal        = -1;
                TimerText.enabled              = false;
                ProgressionText.enabled        = false;
            }
        }

        if (missionInfo != null)
        {
            // The info text is refreshed every frame, but only while it is active.
            if (MissionInfoText.IsActive())
            {
                MissionInfoText.text = missionInfo.ToStringGamePanel();
            }

            if (missionInfo.Type == MissionType.TimeAttack)
            {
                int mins, secs;
				UIUtils.TimeToMinSec(missionInfo.GetRemainingTime(), out mins, out secs);
                // The text is rebuilt only when the displayed minute or second changes.
                if (mins != m_TimeAttackMins || secs != m_TimeAttackSecs)
                {
                    m_TimeAttackMins = mins;
                    m_TimeAttackSecs = secs;
                    TimerText.text = UIUtils.TimeToText(mins, secs);
                    TimerText.enabled = true;
                }

                int currentPuzzleCount = GameInfo.Instance.GetTimeAttackPuzzleCount();
                int totalPuzzleCount   = missionInfo.Count;
                if (m_TimeAttackPuzzleCurrent != currentPuzzleCount || m_TimeAttackPuzzleTotal != totalPuzzleCount)
                {
                    m_TimeAttackPuzzleCurrent = currentPuzzleCount;
                    m_TimeAttackPuzzleTotal   = totalPuzzleCount;
                    // Progress shows only for missions with more than one puzzle; for example,
                    // Count 5 with 2 puzzles done shows "2/5".
                    ProgressionText.enabled   = missionInfo.Count > 1;
                    if (ProgressionText.enabled)
                    {
                        ProgressionText.text = GameInfo.Instance.GetTimeAttackPuzzleCount() + "/" + missionInfo.Count;
                    }
                }
            }
            else
            {
                // Missions other than time attack hide both texts every frame.
                TimerText.enabled       = false;
                ProgressionText.enabled = false;
            }    
        }      
    }
}
