using UnityEngine;
using Xunit;

public class GeneratedPuzzleTests : GameTest
{
    [Fact]
    public void PastTheTrainingPuzzles_EachIndexBuildsItsOwnSolvablePuzzle_TheSameEveryTime()
    {
        int index = Info.TrainingPuzzles.Count;
        RestartAt(index);
        Host.RunSeconds(4f);    // the board builds
        PuzzleInfo played = Panel.GetPuzzleManager().GetPuzzleInfo();
        Assert.NotNull(played);
        Assert.Equal((index + 1).ToString(), Panel.PuzzleNumberText.text);

        // The board holds the index's generated puzzle, made again the same, with as many solutions
        // as its difficulty asks, the first of which plays out; the next index gives another.
        RandomPuzzleSettings settings = Info.RandomPuzzleSettings;
        PuzzleInfo expected = PuzzleRulesTests.GenerateAsync(settings, index);
        Assert.True(PuzzleRulesTests.SamePuzzle(expected, played));
        AssertBoardShows(expected);
        Assert.Equal(expected.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.Equal(expected.Tokens[0].VerticalRuneType, ActiveToken.GetRuneType(1));
        RandomPuzzleSettings.DifficultySettings d = settings.Settings[(int)settings.GetDifficulty(new System.Random(index), index)];
        Assert.InRange(played.Solutions.Count, d.MinSolutions, d.MaxSolutions);
        Assert.True(PuzzleRulesTests.Replay(played, played.Solutions[0]));
        Assert.False(PuzzleRulesTests.SamePuzzle(expected, PuzzleRulesTests.GenerateAsync(settings, index + 1)));
        Assert.False(Board.IsInputLocked());
    }
}
