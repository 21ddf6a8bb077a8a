/*
 * Tests of the in-game menu driven through Host input, with simulated time advanced by
 * Host.RunSeconds after each action. The tests cover opening and closing, the Back key, picking
 * puzzles, moving between pages, options kept across a restart, choosing a skin and paying for a
 * skin unlock. Menu and Pages read the live panels from CanvasManager on every access. LitDot
 * infers the current page from the dot colours. WithSecondSkin prepares saved state and then
 * relaunches, so it must run before any other step of a test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    /// <summary>
    /// Read from the CanvasManager singleton on each access, so the value reflects whichever panel
    /// the current launch created.
    /// </summary>
    static MenuPanel Menu { get { return CanvasManager.Instance.MenuPanel; } }

    static HorizontalSlidePanel Pages { get { return Menu.HorizontalSlidePanel; } }


    /// <summary>
    /// Taps the named object and then advances game time, one second by default, so that tweens and
    /// transitions finish before a test asserts.
    /// </summary>
    static void TapAndWait(string name, float seconds = 1f)
    {
        Host.Tap(name);
        Host.RunSeconds(seconds);
    }

    // The page whose dot is lit, -1 when none or several are.
    static int LitDot()
    {
        // The lit colour comes from the active skin, so a skin change also changes which colour
        // counts as lit.
        Color lit = SkinManager.Instance.GetActiveSkin().GetColor(Pages.EnabledDotColor);
        SkinnedImage[] dots = Pages.PageIndicators.GetComponentsInChildren<SkinnedImage>();
        // Collects the index of every dot drawn in the lit colour. For example, if only the second
        // of three dots matches, the result is 1.
        int[] on = Enumerable.Range(0, dots.Length).Where(i => dots[i].color == lit).ToArray();
        return on.Length == 1 ? on[0] : -1;
    }

    // A second skin, bought with credits as the skin unlock would, so the skins page is offered.
    void WithSecondSkin()
    {
        Info.GiveCredits(Info.Skins[1].CreditsCost);
        Info.UnlockNewSkin();
        // The relaunch comes after the purchase, so the game starts with the unlocked skin already
        // in place.
        Launch();
        CloseTutorial();
    }

    /// <summary>
    /// Opening the menu shrinks the board and moves the tokens down, and closing it restores both.
    /// Escape then steps back one level at a time.
    /// </summary>
    [Fact]
    public void Menu_OpensAndClosesByItsButtonAndTheBackKey()
    {
        CloseTutorial();
        // These baseline values are recorded before the menu opens, to compare against in both
        // directions.
        float scale = Board.transform.localScale.x;
        float tokenY = Host.Centre(Host.Find("Token0")).y;

        TapAndWait("MenuButton");
        Assert.True(Menu.gameObject.activeSelf);
        // The board must shrink by more than 0.1 in scale, and Token0 must drop more than 100
        // units on screen.
        Assert.True(Board.transform.localScale.x < scale - 0.1f);
        Assert.True(Host.Centre(Host.Find("Token0")).y < tokenY - 100f);

        TapAndWait("MenuButton");
        Assert.False(Menu.gameObject.activeSelf);
        // A precision of 2 decimals for the scale and 0 for the position lets small tween rounding
        // pass.
        Assert.Equal(scale, Board.transform.localScale.x, 2);
        Assert.Equal(tokenY, Host.Centre(Host.Find("Token0")).y, 0);

        // Back first returns from the options page to the main page, then closes the menu, then quits.
        TapAndWait("MenuButton");
        TapAndWait("OptionsButton");
        // The options page is page 0, to the left of the main page, which is page 1.
        Assert.Equal(0, Pages.GetCurrentPanel());
        Host.PressKey(KeyCode.Escape);
        Host.RunSeconds(1f);
        Assert.True(Menu.gameObject.activeSelf);
        Assert.Equal(1, Pages.GetCurrentPanel());
        Host.PressKey(KeyCode.Escape);
        Host.RunSeconds(1f);
        Assert.False(Menu.gameObject.activeSelf);
        // The second Escape only closes the menu. The quit request comes only from the third
        // Escape, once no panel is left open.
        Assert.False(Host.QuitRequested);
        Host.PressKey(KeyCode.Escape);
        Assert.True(Host.QuitRequested);
    }

    /// <summary>
    /// The displayed number is the puzzle index plus one, so index 6 shows "7".
    /// </summary>
    [Fact]
    public void PuzzleSelect_TapOrHoldMovesAmongTheUnlockedPuzzlesAndSwitchesTheBoard()
    {
        // The first generated puzzle, whose menu is opened as soon as its buttons show, before its
        // board is ready.
        RestartAt(6, 1f);
        // The 0.35 s wait is shorter than the board set-up, so the menu opens while the puzzle is
        // still loading.
        TapAndWait("MenuButton", 0.35f);
        Assert.Equal("7", Menu.PuzzleNumberText.text);
        Assert.False(Menu.NextLevelButton.gameObject.activeSelf);

        // Stepping back updates the menu label, the game panel label and the current index, and
        // loads that puzzle's board.
        TapAndWait("PreviousPuzzleButton", 2f);
        Assert.Equal("6", Menu.PuzzleNumberText.text);
        Assert.Equal("6", Panel.PuzzleNumberText.text);
        Assert.Equal(5, Info.GetCurrentPuzzleIndex());
        AssertBoardShows(Info.TrainingPuzzles[5]);

        // Holding the button repeats the step until the first puzzle is reached, and there the
        // previous button hides.
        Host.Hold("PreviousPuzzleButton", 2f);
        Host.RunSeconds(2f);
        Assert.Equal("1", Menu.PuzzleNumberText.text);
        Assert.Equal(0, Info.GetCurrentPuzzleIndex());
        AssertBoardShows(Info.TrainingPuzzles[0]);
        Assert.False(Menu.PreviousLevelButton.gameObject.activeSelf);
        Assert.True(Panel.TutorialPanel.IsOpened());    // behind the menu

        // Holding next goes no further than the last unlocked puzzle, which is set up in full,
        // the tutorial left open closed.
        Host.Hold("NextPuzzleButton", 3f);
        Host.RunSeconds(2f);
        Assert.Equal("7", Menu.PuzzleNumberText.text);
        Assert.Equal(6, Info.GetLastUnlockedPuzzleIndex());
        // Closing the menu sets up the chosen puzzle in full.
        TapAndWait("MenuButton", 2f);
        WaitForPuzzle();
        Assert.False(Panel.TutorialPanel.IsOpened());
        Assert.Equal("7", Panel.PuzzleNumberText.text);
        AssertBoardShows(Panel.GetPuzzleManager().GetPuzzleInfo());
        Host.RunSeconds(2f);
        // A free tile index becomes coordinates as x = index % BOARD_SIZE and y = index /
        // BOARD_SIZE. For example, tile 5 on a board 3 wide gives (2, 1).
        int free = FreeTile();
        RuneType h = ActiveToken.GetRuneType(0), v = ActiveToken.GetRuneType(1);
        Host.Tap(TileName(free % Board.BOARD_SIZE, free / Board.BOARD_SIZE));
        // Dropping the active token on that tile must place its horizontal and vertical runes
        // there unchanged.
        AssertRunes(free % Board.BOARD_SIZE, free / Board.BOARD_SIZE, h, v);
    }

    [Fact]
    public void MenuPages_SwipeAndPageButtonsMoveBetweenPagesAndTheDotsFollow()
    {
        // With a second skin owned, the skins page is shown, so the slide panel has three pages:
        // options, main and skins.
        WithSecondSkin();
        TapAndWait("MenuButton");
        Assert.Equal(3, Pages.GetNumActiveChildren());
        Assert.Equal(1, LitDot());

        // A 300-unit swipe to the right goes from main (1) to options (0).
        Host.Swipe("MainMenuPage", 300f);
        Host.RunSeconds(1f);
        Assert.Equal(0, Pages.GetCurrentPanel());
        Assert.Equal(0, LitDot());
        Assert.True(Shows("Music"));

        TapAndWait("OptionsToMainButton");
        Assert.Equal(1, Pages.GetCurrentPanel());
        Assert.Equal(1, LitDot());

        TapAndWait("SkinsButton");
        Assert.Equal(2, Pages.GetCurrentPanel());
        Assert.Equal(2, LitDot());
        Assert.True(Shows(Info.Skins[1].Name));

        // Swiping right on the skins page goes back to the main page. The dot must follow in both
        // directions.
        Host.Swipe("SkinsTitle", 300f);
        Host.RunSeconds(1f);
        Assert.Equal(1, Pages.GetCurrentPanel());
        Assert.Equal(1, LitDot());
    }

    [Fact]
    public void Options_TogglesAndLanguageTakeEffectAtOnceAndAreKept()
    {
        CloseTutorial();
        TapAndWait("MenuButton");
        // The clip count is taken before the tap, so the assertion shows that changing page plays
        // a sound.
        int before = Host.PlayedClips.Count;
        TapAndWait("OptionsButton");
        Assert.True(Host.PlayedClips.Count > before);
        AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        TapAndWait("MusicToggle");
        Assert.False(music.isPlaying);
        TapAndWait("SoundFXToggle");
        // With sound effects off, moving back to the main page must add no clip.
        int played = Host.PlayedClips.Count;
        TapAndWait("OptionsToMainButton");
        Assert.Equal(played, Host.PlayedClips.Count);
        TapAndWait("OptionsButton");
        TapAndWait("PowerSavingToggle");
        // The power-saving toggle caps the frame rate at 30.
        Assert.Equal(30, Application.targetFrameRate);
        // Option 1 of the dropdown is French, and the label text changes after a short wait.
        Host.Pick("LanguageDropdown", 1);
        Host.RunSeconds(0.5f);
        Assert.True(Shows("Musique"));

        // Relaunching checks that every option was saved, and that the option controls show the
        // saved values again.
        Launch();
        Assert.False(MusicManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.False(Info.IsSoundFXEnabled());
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(Language.French, Info.GetLanguage());
        CloseTutorial();
        TapAndWait("MenuButton");
        TapAndWait("OptionsButton");
        Assert.False(Host.Find("MusicToggle").GetComponent<Toggle>().isOn);
        Assert.Equal(1, Host.Find("LanguageDropdown").GetComponent<Dropdown>().value);
        Assert.True(Shows("Musique"));
    }

    [Fact]
    public void Skins_TappingASkinMakesItActiveAndRecolours()
    {
        // Every skin unlocked: the list runs past its view, and the last one is scrolled to.
        while (Info.GetNextSkinToUnlock() != null)
        {
            Info.GiveCredits(Info.GetNextSkinToUnlock().CreditsCost);
            Info.UnlockNewSkin();
        }
        Launch();
        CloseTutorial();
        TapAndWait("MenuButton");
        TapAndWait("SkinsButton");
        // Skin elements are named from 1, so the last skin (index Count-1) is the object
        // "SkinElement#Count".
        int last = Info.Skins.Count - 1;
        Vector2 list = Host.Centre(Host.Find("SkinScrollView"));
        // Dragging 2000 units upward scrolls the list to its end, so that the last element can be
        // tapped.
        Host.Drag(list, list + new Vector2(0.0f, 2000.0f));
        Host.RunSeconds(1f);
        Host.Tap("SkinElement#" + (last + 1));
        Host.RunSeconds(1f);
        Assert.Equal(last, Info.GetActiveSkinIndex());
        Skin skin = Info.Skins[last];
        // The background and a board tile both take their colours from the new skin. The NotEqual
        // check shows the tile colour actually changed from skin 0.
        Assert.Equal(skin.GetColor(SkinColor.BackgroundTop), CanvasManager.Instance.BackgroundTransform.GetComponent<SkinnedImage>().color);
        RoundedCornersRect tile = TileAt(0, 0).RoundedRect;
        Assert.Equal(skin.GetColor(tile.SkinColor), tile.color);
        Assert.NotEqual(Info.Skins[0].GetColor(tile.SkinColor), tile.color);
    }

    [Fact]
    public void SkinUnlock_PayingUnlocksTheNextSkinSpendsCreditsAndStartsTheNextPuzzle()
    {
        // The credits are granted before the puzzle is solved, so the unlock panel that follows
        // can be paid for.
        Info.GiveCredits(Info.Skins[1].CreditsCost);
        CloseTutorial();
        // A single drop at (2,1) solves this first puzzle. The 12 s wait lets the end sequence
        // play out.
        Host.Tap(TileName(2, 1));
        Host.RunSeconds(12f);
        // The count is read after the puzzle's own reward, so only the skin cost should be taken
        // off it.
        int credits = Info.GetNumCredits();
        TapAndWait("NextLevelButton");
        Assert.True(Shows(Info.Skins[1].Name));
        Assert.Null(Host.Find("SkinUnlockBubble0"));    // the spawners' pools wait, hidden
        // The 6 s wait covers the unlock effects before the next puzzle starts.
        TapAndWait("PayCreditsButton", 6f);

        Assert.Equal(1, Info.GetLastUnlockedSkinIndex());
        Assert.Equal(1, Info.GetActiveSkinIndex());
        Assert.Equal(credits - Info.Skins[1].CreditsCost, Info.GetNumCredits());
        Assert.NotEmpty(GooglePlayManager.Instance.UnlockedAchievements);
        Assert.False(Host.FindAny("SkinUnlockPanel").activeSelf);
        Assert.Equal("2", Panel.PuzzleNumberText.text);
        AssertBoardShows(Info.TrainingPuzzles[1]);
    }
}
