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
        Assert.True(CanvasManager.Instance.GamePanel.gameObject.activeInHierarchy);
        Assert.Equal("1", CanvasManager.Instance.GamePanel.PuzzleNumberText.text);
        PuzzleInfo puzzle = Info.TrainingPuzzles[0];
        for (int i = 0; i < 9; ++i)
        {
            Tile tile = TileAt(i % 3, i / 3);
            Assert.Equal(puzzle.BoardShape[i], tile.IsAvailable());
            Assert.Equal(puzzle.HRunes[i], tile.GetRuneType(0));
            Assert.Equal(puzzle.VRunes[i], tile.GetRuneType(1));
        }
        Assert.Equal(puzzle.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.True(Board.IsInputLocked());
        while (CanvasManager.Instance.GamePanel.TutorialPanel.IsOpened())
        {
            Host.Tap("TutorialPanel");
            Host.RunSeconds(1f);
        }
        Assert.False(Board.IsInputLocked());
    }
}
