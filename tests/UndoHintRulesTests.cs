using UnityEngine;
using Xunit;

/// <summary>
/// The rules under undo and hints: what UndoState gives back, and how PuzzleManager picks its hint.
/// </summary>
public class UndoHintRulesTests : GameTest
{
    static HintFX CurrentHint { get { return Object.FindObjectOfType<HintFX>(); } }

    // Where the move hint's arrow ends, in board space: it starts at its position, turned by its
    // angle, as long as its width undoes the board's scale.
    static void AssertArrowPointsAt(int tile)
    {
        Assert.Equal(HintType.Move, Board.GetCurrentHintType());
        RectTransform arrow = (RectTransform)CurrentHint.transform;
        float angle = arrow.localEulerAngles.z * Mathf.Deg2Rad;
        Vector2 end = (Vector2)arrow.localPosition + new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * (arrow.sizeDelta.x / Board.transform.localScale.x);
        Vector2 expected = UIUtils.TileSpace2BoardSpace(tile % Board.BOARD_SIZE, tile / Board.BOARD_SIZE);
        Assert.True((end - expected).magnitude < 1f, "arrow ends at " + end + ", tile at " + expected);
    }

    static void Undo()
    {
        Host.Tap("UndoButton");
        Host.RunSeconds(2f);
    }

    [Fact]
    public void UndoState_RestoresRunesClearedLinesTokenTurnsAndUndoableCounts_NewestFirst()
    {
        Open(2);
        PuzzleInfo puzzle = Info.TrainingPuzzles[2];
        PuzzleInfo.TokenInfo first = puzzle.Tokens[0], second = puzzle.Tokens[1];
        TokenManager tokens = Board.GetTokenManager();

        // The first token turned and dropped on (1,1); the second turned after that drop and dropped
        // on (2,0), where it clears row 0 and column 2.
        Host.Tap("Token0");
        Host.RunSeconds(0.5f);
        Host.Tap(TileName(1, 1));
        Host.RunSeconds(1.5f);
        bool droppedSwapped = TileAt(1, 1).AreRunesSwapped();
        Host.Tap("Token0");
        Host.RunSeconds(0.5f);
        bool secondSwapped = ActiveToken.AreRunesSwapped();    // which rune is drawn in front
        Host.Tap(TileName(2, 0));
        Host.RunSeconds(2f);
        AssertRunes(1, 0, RuneType.None, RuneType.None);

        // Newest first: the cleared lines come back, the second token is active again, still turned.
        Undo();
        AssertRunes(1, 0, puzzle.HRunes[1], puzzle.VRunes[1]);
        AssertRunes(2, 2, puzzle.HRunes[8], puzzle.VRunes[8]);
        AssertRunes(2, 0, RuneType.None, RuneType.None);
        AssertRunes(1, 1, first.VerticalRuneType, first.HorizontalRuneType);
        Assert.Equal(droppedSwapped, TileAt(1, 1).AreRunesSwapped());
        Assert.Equal(second.VerticalRuneType, ActiveToken.GetRuneType(0));
        Assert.Equal(secondSwapped, ActiveToken.AreRunesSwapped());

        // Then the first drop: the board as it began, the first token turned as it was dropped, the
        // second as it was last turned.
        Undo();
        AssertBoardShows(puzzle);
        Assert.False(TileAt(1, 1).AreRunesSwapped());
        Assert.Equal(first.VerticalRuneType, ActiveToken.GetRuneType(0));
        Assert.True(ActiveToken.IsRotated());
        Assert.Equal(second.VerticalRuneType, tokens.GetToken(1).GetRuneType(0));
        Assert.Equal(secondSwapped, tokens.GetToken(1).AreRunesSwapped());
        Assert.False(Board.IsInputLocked());

        // A move from a tile: undo puts the runes back on the tile they left and the token back.
        Open(3);
        Host.Drag(TileName(0, 0), TileName(1, 1));
        Host.RunSeconds(2f);
        Undo();
        AssertBoardShows(Info.TrainingPuzzles[3]);
        Assert.Equal(Info.TrainingPuzzles[3].Tokens[0].HorizontalRuneType, ActiveToken.GetRuneType(0));

        // Past the training, a drop counts for the drops mission, an undoable count: undo takes it back.
        Open(6);
        Assert.Equal(MissionType.Drops, Info.GetCurrentMission().Type);
        int count = Info.GetMissionCounter();
        Host.Tap(TileName(FreeTile() % Board.BOARD_SIZE, FreeTile() / Board.BOARD_SIZE));
        Host.RunSeconds(1.5f);
        Assert.Equal(count + 1, Info.GetMissionCounter());
        Undo();
        Assert.Equal(count, Info.GetMissionCounter());
    }

    [Fact]
    public void HintChoice_RotateOrMoveToTheSolution_UndoOffIt_StackedUndosKeepTheUndoHint()
    {
        // Immediate: the token must turn first; once turned the arrow points from the token to (1,1).
        Open(1);
        Assert.Equal(HintType.Rotate, Board.GetCurrentHintType());
        Host.Tap("Token0");
        Host.RunSeconds(0.5f);
        AssertArrowPointsAt(4);
        Host.Tap("Token0");
        Host.RunSeconds(0.5f);
        Assert.Equal(HintType.Rotate, Board.GetCurrentHintType());

        // Delayed, once due: the arrow to the solution's (2,0); a drop off the solution asks for undo.
        Open(2);
        Host.RunSeconds(26f);
        AssertArrowPointsAt(2);
        Host.Tap(TileName(1, 1));
        Host.RunSeconds(1.5f);
        Assert.Equal(HintType.Undo, Board.GetCurrentHintType());
        HintFX undoHint = CurrentHint;

        // A second drop while the undo hint shows stacks a second undo owed: the first undo keeps
        // the same hint, the second takes it away and the arrow returns.
        Host.Tap(TileName(2, 0));
        Host.RunSeconds(1.5f);
        Undo();
        Assert.True(undoHint);
        Assert.Same(undoHint, CurrentHint);
        Undo();
        Assert.False(undoHint);
        AssertArrowPointsAt(2);
    }

    [Fact]
    public void HintChoice_ManualShowsTheFirstMoveAfterUndoingAll_OnlyWhileMovesAreFewerThanHints()
    {
        Open(6);
        PuzzleInfo puzzle = Panel.GetPuzzleManager().GetPuzzleInfo();
        Assert.Equal(HintMode.Manual, puzzle.HintMode);
        Assert.False(Board.IsShowingHint());

        // A drop made before the hint is taken back by it.
        int free = FreeTile();
        Host.Tap(TileName(free % Board.BOARD_SIZE, free / Board.BOARD_SIZE));
        Host.RunSeconds(1.5f);
        Assert.False(Board.IsShowingHint());
        Info.GiveCredits(EndGamePanel.HINT_COST);
        Host.Tap("HintButton");
        Host.RunSeconds(1f);
        Host.Tap("HintCreditsButton");
        Host.RunSeconds(2f);
        AssertBoardShows(puzzle);

        PuzzleSolution.Move move = puzzle.Solutions[0].Moves[0];
        if (move.Rotate)
        {
            Assert.Equal(HintType.Rotate, Board.GetCurrentHintType());
            Host.Tap("Token0");
            Host.RunSeconds(0.5f);
        }
        AssertArrowPointsAt(move.DestTile);

        // The hinted move played: one correct move for one hint, so no more hint.
        if (move.SourceTile >= 0)
        {
            Host.Drag(TileName(move.SourceTile % Board.BOARD_SIZE, move.SourceTile / Board.BOARD_SIZE), TileName(move.DestTile % Board.BOARD_SIZE, move.DestTile / Board.BOARD_SIZE));
        }
        else
        {
            Host.Drag(Host.Find("Token0"), Host.Find(TileName(move.DestTile % Board.BOARD_SIZE, move.DestTile / Board.BOARD_SIZE)));
        }
        Host.RunSeconds(2f);
        Assert.Equal(puzzle.Tokens[1].HorizontalRuneType, ActiveToken.GetRuneType(0));
        Assert.False(Board.IsShowingHint());
    }

    [Fact]
    public void HintButton_OffOnceEveryTokenHasItsHint_AnotherPuzzleStartsWithNoneUsed()
    {
        Open(6);
        int tokens = Panel.GetPuzzleManager().GetPuzzleInfo().Tokens.Count;
        Info.GiveCredits(EndGamePanel.HINT_COST * tokens);
        for (int i = 0; i < tokens; i++)
        {
            Host.Tap("HintButton");
            Host.RunSeconds(1f);
            Host.Tap("HintCreditsButton");
            Host.RunSeconds(1f);
        }
        Assert.Equal(tokens, Info.GetActivatedHints());

        // Every token has had its hint: the button no longer opens the panel.
        Host.Tap("HintButton");
        Host.RunSeconds(1f);
        Assert.False(CanvasManager.Instance.HintPanel.gameObject.activeInHierarchy);

        // Another puzzle chosen in the menu starts with no hint used.
        Host.Tap("MenuButton");
        Host.RunSeconds(1f);
        Host.Tap("PreviousPuzzleButton");
        Host.RunSeconds(1f);
        Assert.Equal(5, Info.GetCurrentPuzzleIndex());
        Assert.Equal(0, Info.GetActivatedHints());
    }
}
