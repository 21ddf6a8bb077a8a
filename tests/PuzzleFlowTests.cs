/*
 * Drives the game through taps and drags on named objects to check undo and the stuck highlight,
 * the end-of-puzzle rewards, paid and watched hints, and how tutorial texts advance. Each test
 * opens a puzzle with GameTest's Open, then acts and runs frames for fixed spans so animations
 * settle before it asserts. Credits, hints used and the current puzzle are read back from GameInfo
 * after each step. Because a restart can only move forward, a test that opens several puzzles
 * opens them in rising order.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Undo (and being stuck), finishing a puzzle, hints and tutorials, through the host's input.
/// </summary>
public class PuzzleFlowTests : GameTest
{
    [Fact]
    public void Undo_TakesBackAClearingDropAndIsHighlightedWhenStuck()
    {
        Open(2);
        PuzzleInfo puzzle = Info.TrainingPuzzles[2];
        // (2,0) completes row 0 and column 2; undo brings both lines and the token back.
        Host.Tap(TileName(2, 0));
        Host.RunSeconds(2f);
        // Row 0 clears horizontal runes and column 2 clears vertical ones, so (0,0), which lies in
        // row 0 but not column 2, keeps only its vertical colour.
        AssertRunes(0, 0, RuneType.None, RuneType.Color1);
        Host.Tap("UndoButton");
        Host.RunSeconds(2f);
        // A single undo restores the whole starting board and the first token, lines included.
        AssertBoardShows(puzzle);
        Assert.Equal(puzzle.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.Contains(Host.PlayedClips, c => c.Contains("UndoClearLine"));

        // Both tokens spent on (1,1) and (2,0) clear nothing: stuck.
        Host.Tap(TileName(1, 1));
        Host.RunSeconds(1.5f);
        Host.Tap(TileName(2, 0));
        Host.RunSeconds(1.5f);
        // Stuck: the darkener is nearly opaque and catches a raycast over tile (0,2). The undo
        // button is a later sibling, so it draws above the darkener and can still be tapped.
        Assert.True(Panel.IsHighlightUndo());
        Assert.True(Panel.UndoDarkener.color.a > 0.5f);
        Assert.Equal(Panel.UndoDarkener.gameObject, Host.RaycastAt(Host.Centre(Host.Find(TileName(0, 2)))));
        Assert.True(Host.Find("UndoButton").transform.GetSiblingIndex() > Panel.UndoDarkener.transform.GetSiblingIndex());

        Host.Tap("UndoButton");
        Host.RunSeconds(2f);
        Assert.False(Panel.IsHighlightUndo());
        // Undo takes back only the newest drop: (2,0) is empty again and the second token is
        // active, while the drop on (1,1) stays.
        AssertRunes(2, 0, RuneType.None, RuneType.None);
        Assert.Equal(puzzle.Tokens[1].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.False(Board.IsInputLocked());
    }

    [Fact]
    public void FinishPuzzle_EndPanelCountsTheRewardsIntoTheTotalAndNextStartsTheNextPuzzle()
    {
        Open(0);
        // The balance is read once input is free, so the earned amount is measured from here.
        int before = Info.GetNumCredits();
        Host.Tap(TileName(2, 1));   // completes row 1
        Host.RunSeconds(2f);
        Assert.False(TileAt(1, 1).IsAvailable());   // board being taken down
        ServiceTests.RunUntil(() => Shows("Daily gift"));
        Assert.False(Shows("Total"));   // the lines show in turn, Total last
        Host.RunSeconds(1f);

        EndGamePanel end = CanvasManager.Instance.EndGamePanel;
        Assert.True(end.gameObject.activeInHierarchy);
        Assert.Equal("1", end.PuzzleNumberText.text);
        Assert.True(end.DailyGift.gameObject.activeSelf);
        Assert.True(end.PuzzleCleared.gameObject.activeSelf);
        Assert.Equal(Info.IsMissionComplete(), end.MissionComplete.gameObject.activeSelf);
        // Thirty credits, or 40 with the mission complete. For example, before = 100 with no
        // mission gives 130. The credits are already stored, even though the panel still counts
        // them up.
        int earned = 25 + 5 + (Info.IsMissionComplete() ? 10 : 0);
        Assert.Equal(before + earned, Info.GetNumCredits());

        Host.RunSeconds(4f);    // one credit a frame into the total
        Assert.Equal((before + earned) + "¢", end.Total.RewardValue.text);
        // The daily gift line reads 0 once its value has been counted into the total.
        Assert.Equal("0¢", end.DailyGift.RewardValue.text);
        RectTransform bar = end.Total.ProgressIndicator.ProgressBar;
        Assert.True(end.Total.ProgressIndicator.gameObject.activeInHierarchy);
        // The bar width is the balance's share of the next skin's cost, capped at 1, times 500.
        // For example, 130 credits against a cost of 260 gives 250.
        float expected = Mathf.Clamp01((before + earned) / (float)Info.GetNextSkinToUnlock().CreditsCost) * 500f;
        Assert.Equal(expected, bar.sizeDelta.x, 1);

        Host.Tap("NextLevelButton");
        Host.RunSeconds(6f);
        Assert.False(end.gameObject.activeInHierarchy);
        Assert.Equal("2", Panel.PuzzleNumberText.text);
        PuzzleInfo next = Info.TrainingPuzzles[1];
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(next.BoardShape[i], TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).IsAvailable());
            Assert.Equal(next.VRunes[i], TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).GetRuneType(1));
        }

        // Puzzle 1 again, chosen in the menu: nothing is earned, so no line shows, Total neither.
        CloseTutorial();
        // These taps open the menu, step back to puzzle 1 and tap the menu button again.
        foreach (string button in new[] { "MenuButton", "PreviousPuzzleButton", "MenuButton" })
        {
            Host.Tap(button);
            Host.RunSeconds(1f);
        }
        CloseTutorial();
        Host.Tap(TileName(2, 1));
        Host.RunSeconds(8f);
        Assert.True(end.gameObject.activeInHierarchy);
        Assert.False(Shows("Total"));
        // The balance is unchanged, so replaying a cleared puzzle pays nothing.
        Assert.Equal(before + earned, Info.GetNumCredits());
    }

    [Fact]
    public void Hints_PaidOrWatchedOnAGeneratedPuzzleShowTheNextMove_TrainingHintsAtOnceOrAfter25s()
    {
        // Training puzzles hint by themselves (RestartAt only moves forward, so these come first).
        Open(1);    // Immediate
        Assert.Equal(HintType.Rotate, Board.GetCurrentHintType());
        Open(2);    // Delayed
        // Checking at 20 seconds and again at 26 brackets the 25-second delay.
        Host.RunSeconds(20f);
        Assert.False(Board.IsShowingHint());
        Host.RunSeconds(6f);
        Assert.Equal(HintType.Move, Board.GetCurrentHintType());

        Open(6);
        Assert.False(Board.IsShowingHint());
        // This sets the balance to exactly 30. The later balance of 10 then shows that 20 credits
        // were spent.
        Info.GiveCredits(30 - Info.GetNumCredits());
        int tokens = Panel.GetPuzzleManager().GetPuzzleInfo().Tokens.Count;

        Host.Tap("HintButton");
        Host.RunSeconds(1f);
        Assert.True(Shows("Hints used on this puzzle: 0/" + tokens));
        Assert.True(Shows("30¢"));
        Host.Tap("HintCreditsButton");
        Host.RunSeconds(1f);
        Assert.Equal(10, Info.GetNumCredits());
        Assert.Equal(1, Info.GetActivatedHints());
        Assert.False(CanvasManager.Instance.HintPanel.gameObject.activeInHierarchy);
        Assert.True(Board.IsShowingHint());
        // On an untouched board the hint is a turn or a move, not an undo.
        Assert.NotEqual(HintType.Undo, Board.GetCurrentHintType());

        // The second hint is watched: an ad plays, no credits change.
        Host.Tap("HintButton");
        Host.RunSeconds(1f);
        Assert.True(Shows("Hints used on this puzzle: 1/" + tokens));
        Host.Tap("HintAdButton");
        Host.RunSeconds(1f);
        // ResetServices zeroed the ad counter at start, so 1 is this ad alone.
        Assert.Equal(1, UnityEngine.Advertisements.Advertisement.ShownCount);
        Assert.Equal(2, Info.GetActivatedHints());
        Assert.Equal(10, Info.GetNumCredits());
        Assert.True(Board.IsShowingHint());
    }

    [Fact]
    public void Tutorial_EachTextInTurnEveryTapAdvancesInputLockedUntilTheLastCloses()
    {
        // The game opens on puzzle 0, whose tutorial has two texts.
        Assert.True(Panel.TutorialPanel.IsOpened());
        Assert.True(Shows("Drag the token onto a free tile"));
        Assert.True(Board.IsInputLocked());

        Host.Tap(TileName(2, 1));   // advances the tutorial, drops nothing
        Host.Tap("TutorialPanel");  // taken only once the next text is shown
        // These are checked before any frame runs, so the taps have had no effect on the board or
        // the token.
        AssertRunes(2, 1, RuneType.None, RuneType.None);
        Assert.Equal(RuneType.Color1, ActiveToken.GetRuneType(0));
        Host.RunSeconds(1f);
        Assert.True(Shows("A row of one horizontal colour"));
        Assert.False(Shows("Drag the token onto a free tile"));
        Assert.True(Board.IsInputLocked());

        Host.Tap("TutorialPanel");
        Host.RunSeconds(1f);
        Assert.False(Panel.TutorialPanel.IsOpened());
        Assert.False(Board.IsInputLocked());
        Host.Tap(TileName(2, 1));   // now it drops (and the row then clears)
        // This is read without running frames, so the dropped rune is seen before the row clears.
        Assert.Equal(RuneType.Color1, TileAt(2, 1).GetRuneType(0));
    }
}
