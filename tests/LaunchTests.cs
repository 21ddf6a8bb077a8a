using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest
{
    [Fact]
    public void Launch_PlaysTheIntroAndOpensTheGamePanelAtTheCurrentPuzzle()
    {
        // The intro has handed over: its sounds and the music started, the player signed in.
        Assert.False(CanvasManager.Instance.StartupSequencePanel.activeSelf);
        Assert.Contains(Host.PlayedClips, c => c.Contains("GameStart"));
        Assert.True(MusicManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.True(Info.GetSocialManager().IsAuthenticated());

        // The game panel shows the puzzle's number and its board, runes and tokens, and input is
        // unlocked once the first tutorial text is out of the way.
        Assert.True(Panel.gameObject.activeInHierarchy);
        Assert.Equal("1", Panel.PuzzleNumberText.text);
        PuzzleInfo puzzle = Info.TrainingPuzzles[0];
        AssertBoardShows(puzzle);
        Assert.Equal(puzzle.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.True(Board.IsInputLocked());
        CloseTutorial();
        Assert.False(Board.IsInputLocked());
    }
}
