/*
 * Slide-out menu panel. It acts as the menu button's handler and keeps the game panel, bubbles and
 * darkener positioned against its sliding content. Open sets up the puzzle labels, enables the
 * panel and plays the open animation. A menu-button click plays the close animation and disables
 * input. OnAnimationEnd then resets the button and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour, IMenuButtonHandler {
    public CanvasGroup CanvasGroup;
    public MenuButton MenuButton;
    public Image Darkener;
    public CanvasGroup DarkenerCanvasGroup;
    public HorizontalSlidePanel HorizontalSlidePanel;
    public RectTransform MenuTransform;
    public Text PuzzleNumberText;
    public ChangePuzzleButton PreviousLevelButton;
    public ChangePuzzleButton NextLevelButton;
    public LeaderboardButton LeaderboardButton;
    public AchievementsButton AchievementsButton;
    public Animator Animator;
    public GamePanel GamePanel;

    public float BoardOffset;

    public float BoardScaling = 1f;

    public void Initialize() {
        // The panel is activated only so the layout can be built, then deactivated again.
        gameObject.SetActive(true); // To update all positions of the children
        HorizontalSlidePanel.Initialize();
        LayoutRebuilder.ForceRebuildLayoutImmediate(HorizontalSlidePanel.SlidingPanel);
        gameObject.SetActive(false);
    }

    public void Open() {
        MusicManager.Instance.OnPause(0.1f, 1f);
        PuzzleNumberText.text = (GameInfo.Instance.GetCurrentPuzzleIndex() + 1).ToString();
        // Next is allowed only below the last unlocked puzzle, and Previous only above index 0.
        NextLevelButton.SetInteractable(GameInfo.Instance.GetCurrentPuzzleIndex() < GameInfo.Instance.GetLastUnlockedPuzzleIndex());
        PreviousLevelButton.SetInteractable(GameInfo.Instance.GetCurrentPuzzleIndex() > 0);
        gameObject.SetActive(true);
        Animator.Play("MenuPanelOpen");
        CanvasGroup.interactable = true;
        CanvasGroup.blocksRaycasts = true;
        GamePanel.OnMenuOpen();
        LeaderboardButton.OnMenuOpen();
        AchievementsButton.OnMenuOpen();
    }

    /// <summary>
    /// Returns false when the panel is hidden, so the caller can handle back itself. Otherwise it
    /// first returns to the initial sub-panel, and only closes from there.
    /// </summary>
    public bool OnBackPressed() {
        if (!gameObject.activeSelf) {
            return false;
        }

        if (HorizontalSlidePanel.GetCurrentPanel() != HorizontalSlidePanel.InitialPanel) {
            HorizontalSlidePanel.SetCurrentPanel(HorizontalSlidePanel.InitialPanel);
        } else {
            MenuButton.OnClick();
        }

        return true;
    }

    public float GetDarkenerAlpha() {
        if (gameObject.activeInHierarchy) {
            // Normalized so a darkener alpha of 0.4 at full group alpha reads as 1.
            return Darkener.color.a / 0.4f * DarkenerCanvasGroup.alpha;
        }

        return 0f;
    }

    public void OnMenuButtonClicked() {
        SoundManager.Instance.OnButtonPress();
        MusicManager.Instance.OnUnpause(0.1f);
        Animator.Play("MenuPanelClose");
        // Input is disabled immediately, while the panel stays active until OnAnimationEnd.
        CanvasGroup.interactable = false;
        CanvasGroup.blocksRaycasts = false;

        GamePanel.OnMenuClose();
    }

    public Transform GetMenuTransform() {
        return MenuTransform;
    }

    public void OnPuzzleIndexChanged() {
        PuzzleNumberText.text = (GameInfo.Instance.GetCurrentPuzzleIndex() + 1).ToString();
        NextLevelButton.SetInteractable(GameInfo.Instance.GetCurrentPuzzleIndex() < GameInfo.Instance.GetLastUnlockedPuzzleIndex());
        PreviousLevelButton.SetInteractable(GameInfo.Instance.GetCurrentPuzzleIndex() > 0);
        GamePanel gamePanel = CanvasManager.Instance.GamePanel;
        // Changing the puzzle also rebuilds the board and replays the number animation, not just
        // the labels.
        gamePanel.GetPuzzleManager().SetupPuzzle(gamePanel.Board, false);
        gamePanel.PlayPuzzleNumberAnimation(GameInfo.Instance.GetCurrentPuzzleIndex(), false);

        gamePanel.SetAllUIVisible(true, false);
        }

    public void OnAnimationEnd() {
        // Clears the button's handler before deactivating, so the next click opens the menu again.
        MenuButton.OnMenuClosed();
        gameObject.SetActive(false);
    }

    public void LateUpdate() {
        float screenWidth = CanvasManager.Instance.GetScreenWidth();
        float slidingPanelX = HorizontalSlidePanel.SlidingPanel.anchoredPosition.x;

        RectTransform gamePanel = (RectTransform)CanvasManager.Instance.GamePanel.transform;
        // The game panel sits one screen width to the right of the sliding content.
        gamePanel.anchoredPosition = new Vector2(slidingPanelX + screenWidth, 0f);

        // Clamped to the range -screenWidth..0. With a width of 1080, a slide of -1080 gives 0 and
        // a slide of -2160 gives -1080, so the bubbles move only past the first screen.
        float pos = Mathf.Clamp(slidingPanelX + screenWidth, -screenWidth, 0f);

        CanvasManager.Instance.BubblesTransform.anchoredPosition = new Vector2(pos, 0);
        if (HorizontalSlidePanel.GetNumActiveChildren() == 3) {
            Darkener.rectTransform.anchoredPosition = new Vector2(pos, 0f);
        }
    }
}
