using UnityEngine;
using Xunit;

public class GeneratedPuzzleTests : GameTest
{
    /// <summary>
    /// Waits for the game's puzzle, then lets the board build.
    /// </summary>
    static PuzzleInfo WaitForBuiltPuzzle()
    {
        WaitForPuzzle();
        Host.RunSeconds(4f);
        return Panel.GetPuzzleManager().GetPuzzleInfo();
    }

    static void AssertBoardAndTokenShow(PuzzleInfo puzzle)
    {
        AssertBoardShows(puzzle);
        Assert.Equal(puzzle.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.Equal(puzzle.Tokens[0].VerticalRuneType, ActiveToken.GetRuneType(1));
    }

    [Fact]
    public void PastTheTrainingPuzzles_EachIndexBuildsItsOwnSolvablePuzzle_TheSameEveryTime()
    {
        int index = Info.TrainingPuzzles.Count;
        RestartAt(index);
        PuzzleInfo played = WaitForBuiltPuzzle();
        Assert.NotNull(played);
        Assert.Equal((index + 1).ToString(), Panel.PuzzleNumberText.text);

        // The board holds the index's generated puzzle, one with a solution that plays out.
        PuzzleInfo expected = PuzzleRulesTests.GenerateAsync(Info.RandomPuzzleSettings, index);
        Assert.True(PuzzleRulesTests.SamePuzzle(expected, played));
        AssertBoardAndTokenShow(expected);
        Assert.NotEmpty(played.Solutions);
        Assert.True(PuzzleRulesTests.Replay(played, played.Solutions[0]));
        Assert.False(Board.IsInputLocked());

        // Started again, the same index gives the same board.
        Launch();
        WaitForBuiltPuzzle();
        AssertBoardAndTokenShow(expected);
    }
}
