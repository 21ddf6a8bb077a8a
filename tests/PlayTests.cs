/*
 * Tests of the basic moves, each starting from a training puzzle opened with Open(n). Each test
 * acts through Host taps and drags, then advances simulated time. Each test asserts on the board's
 * runes, the active token's runes and the audio clips played.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Drop, turn, move and merge, refused drop, clear lines, played through the host's input.
/// </summary>
public class PlayTests : GameTest
{
    [Fact]
    public void Drop_TapOnAFreeTilePlacesTheTokenAdvancesTheQueueAndCanBeUndone()
    {
        Open(2);    // full board, two tokens, drag disabled: a tap drops
        PuzzleInfo puzzle = Info.TrainingPuzzles[2];
        // Tapping a tile while drag is disabled drops the whole token there.
        Host.Tap(TileName(1, 1));
        Host.RunSeconds(2f);

        // The tile takes token 0's runes, and token 1 becomes the active token.
        AssertRunes(1, 1, puzzle.Tokens[0].HorizontalRuneType, puzzle.Tokens[0].VerticalRuneType);
        Assert.Equal(puzzle.Tokens[1].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.Equal(puzzle.Tokens[1].VerticalRuneType, ActiveToken.GetRuneType(1));
        Assert.Contains(Host.PlayedClips, c => c.Contains("TokenDrop"));

        // The drop was recorded: undo takes it back.
        Host.Tap("UndoButton");
        Host.RunSeconds(2f);
        // Undo empties both axes of the tile and brings token 0 back as the active token.
        AssertRunes(1, 1, RuneType.None, RuneType.None);
        Assert.Equal(puzzle.Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));
    }

    [Fact]
    public void Turn_TapOnTheActiveTokenSwapsItsRunesOnlyWhereTurningIsAllowed()
    {
        Open(0);    // turning disabled
        Host.Tap("Token0");
        Host.RunSeconds(1f);
        // With turning disabled, the tap leaves the first rune as Color1.
        Assert.Equal(RuneType.Color1, ActiveToken.GetRuneType(0));

        Open(1);
        PuzzleInfo.TokenInfo token = Info.TrainingPuzzles[1].Tokens[0];
        Host.Tap("Token0");
        Host.RunSeconds(1f);
        // Turning swaps the token's runes: its vertical rune becomes slot 0 and its horizontal
        // rune becomes slot 1.
        Assert.Equal(token.VerticalRuneType, ActiveToken.GetRuneType(0));
        Assert.Equal(token.HorizontalRuneType, ActiveToken.GetRuneType(1));
        Assert.Contains(Host.PlayedClips, c => c.Contains("TokenRotate"));
    }

    [Fact]
    public void MoveAndMerge_DraggingATileMovesItsRunesAndTheTokenFillsTheTileLeft()
    {
        Open(3);    // (0,0) holds H1, (1,1) holds only V3, token H1 V3
        Host.Drag(TileName(0, 0), TileName(1, 1));
        Host.RunSeconds(2f);

        // H1 moves from (0,0) into the free horizontal axis of (1,1), giving H1 V3 there. The
        // token then fills the vacated (0,0) with H1 V3.
        AssertRunes(1, 1, RuneType.Color1, RuneType.Color3);
        AssertRunes(0, 0, RuneType.Color1, RuneType.Color3);
        // No tokens are left after the only one is used, so the active token shows no rune.
        Assert.Equal(RuneType.None, ActiveToken.GetRuneType(0));
    }

    [Fact]
    public void RefusedDrop_PlaysTheRefusalShakesAndChangesNothing()
    {
        Open(3);
        Host.Drag(Host.Find("Token0"), Host.Find(TileName(0, 0)));   // (0,0) already has a horizontal rune

        // These checks run before any time passes, while the shake is still playing.
        Assert.Contains(Host.PlayedClips, c => c.Contains("CannotDrop"));
        Assert.True(ActiveToken.GetVisualRune(0).IsCannotDropFeedback());
        Host.RunSeconds(2f);

        // After 2 s the feedback has ended and input is unlocked. The board, the token's runes and
        // its hover state are as they were.
        Assert.False(ActiveToken.GetVisualRune(0).IsCannotDropFeedback());
        Assert.False(Board.IsInputLocked());
        AssertRunes(0, 0, RuneType.Color1, RuneType.None);
        Assert.Equal(RuneType.Color1, ActiveToken.GetRuneType(0));
        Assert.Equal(RuneType.Color3, ActiveToken.GetRuneType(1));
        Assert.False(ActiveToken.IsHovering());
    }

    [Fact]
    public void ClearLines_ACompletedRowAndColumnClearWithTheirEffectAndSound()
    {
        Open(2);
        // Token H1 V2 on (2,0) completes row 0 in colour 1 and column 2 in colour 2.
        Host.Tap(TileName(2, 0));
        // At 0.3 s the line-clear effect object still exists. Later it is gone.
        Host.RunSeconds(0.3f);
        Assert.NotNull(Object.FindObjectOfType<LineClearFX>());
        Host.RunSeconds(2f);

        // The clip name ends in 2 because two lines cleared together.
        Assert.Contains(Host.PlayedClips, c => c.Contains("LineCleared2"));
        // Every horizontal rune in row 0 and every vertical rune in column 2 must be cleared.
        for (int i = 0; i < Board.BOARD_SIZE; i++)
        {
            Assert.Equal(RuneType.None, TileAt(i, 0).GetRuneType(0));
            Assert.Equal(RuneType.None, TileAt(2, i).GetRuneType(1));
        }
        AssertRunes(0, 0, RuneType.None, RuneType.Color1);     // its vertical rune stays
        // (1,2) keeps its horizontal Color2, because only column 2's vertical runes were cleared.
        AssertRunes(1, 2, RuneType.Color2, RuneType.None);
    }
}
