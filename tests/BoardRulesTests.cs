using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules play rests on: which lines clear, incomplete lines, the effect queue and the token queue.
/// </summary>
public class BoardRulesTests : GameTest
{
    const RuneType A = RuneType.Color1, B = RuneType.Color2, C = RuneType.Color3, _ = RuneType.None;


    static void Set(int x, int y, RuneType h, RuneType v)
    {
        TileAt(x, y).SetRuneType(0, h);
        TileAt(x, y).SetRuneType(1, v);
    }

    static void ClearBoard()
    {
        foreach (Tile t in Board.GetAllTiles()) t.RemoveAllRunes();
    }

    [Fact]
    public void LineRules_OnlyFullSingleColourLinesClear_HolesAreSkipped()
    {
        Open(3);    // rows 0 and 1 only: every column has a hole at y = 2
        ClearBoard();
        Set(1, 0, A, _); Set(2, 0, A, C);        // row 0: _ A A, completed by the drop
        Set(0, 1, A, B); Set(1, 1, B, C); Set(2, 1, A, A);   // row 1 mixed; column 0 completed by the drop
        TokenManager tokens = Board.GetTokenManager();
        tokens.SetForcedToken(0, A, B);
        tokens.SetForcedToken(1, C, C);

        Host.Tap(TileName(0, 0));
        List<Board.ClearedLineInfo> cleared = Board.GetLastMove();
        Assert.Equal(2, cleared.Count);
        Assert.Equal((0, 0, A, 3), (cleared[0].m_Dimension, cleared[0].m_Line, cleared[0].m_RuneType, cleared[0].m_Length));
        Assert.Equal((1, 0, B, 2), (cleared[1].m_Dimension, cleared[1].m_Line, cleared[1].m_RuneType, cleared[1].m_Length));

        Host.RunSeconds(2f);
        for (int x = 0; x < Board.BOARD_SIZE; x++) Assert.Equal(_, TileAt(x, 0).GetRuneType(0));
        Assert.Equal(_, TileAt(0, 1).GetRuneType(1));
        // Mixed row, column with an empty rune, mixed column: untouched.
        Assert.Equal(new[] { A, B, A }, new[] { TileAt(0, 1).GetRuneType(0), TileAt(1, 1).GetRuneType(0), TileAt(2, 1).GetRuneType(0) });
        Assert.Equal(C, TileAt(1, 1).GetRuneType(1));
        Assert.Equal(C, TileAt(2, 0).GetRuneType(1));
        Assert.False(Board.IsCleared());
    }

    [Fact]
    public void IncompleteLines_TwoSameRunesWithOneGapAndNothingElse()
    {
        Open(2);    // full board
        var cases = new (string what, System.Action setup, bool expected)[]
        {
            ("row _AA", () => { Set(1, 0, A, _); Set(2, 0, A, _); }, true),
            ("row AA_", () => { Set(0, 2, B, _); Set(1, 2, B, _); }, true),
            ("row A_A", () => { Set(0, 1, C, _); Set(2, 1, C, _); }, true),
            ("column _AA", () => { Set(1, 1, _, A); Set(1, 2, _, A); }, true),
            ("column A_A", () => { Set(2, 0, _, B); Set(2, 2, _, B); }, true),
            ("row AB_", () => { Set(0, 0, A, _); Set(1, 0, B, _); }, false),
            ("runes on two lines", () => { Set(0, 0, A, _); Set(2, 2, A, _); }, false),
            ("a third rune", () => { Set(1, 0, A, _); Set(2, 0, A, _); Set(0, 2, _, C); }, false),
            ("a full row pending clear and a pair", () =>
            {
                Set(0, 0, A, _); Set(1, 0, A, _); Set(2, 0, A, _); TileAt(0, 0).SetClearPending(0);
            }, true),
        };
        foreach (var c in cases)
        {
            ClearBoard();
            c.setup();
            Assert.True(c.expected == Board.HasOnlyIncompleteLines(), c.what);
        }
    }

    // An effect that records its activation and runs for the given number of updates.
    class Step : Effect
    {
        readonly List<string> m_Log; readonly string m_Name; int m_Updates;
        public Step(List<string> log, string name, int updates = 0) { m_Log = log; m_Name = name; m_Updates = updates; }
        public override void OnActivate(Board board, EffectManager effectManager) { m_Log.Add(m_Name); }
        public override bool OnUpdate(Board board, float time) { return m_Updates-- > 0; }
    }

    class Other : Step { public Other(List<string> log, string name) : base(log, name) { } }

    [Fact]
    public void EffectManager_PlaysInOrderWaitsOnDelaysFreezesWhenPausedAndRemovesPendingOfAType()
    {
        Board board = Board;
        EffectManager fx = new EffectManager();
        List<string> log = new List<string>();
        Assert.False(fx.IsPlayingFX());

        fx.Queue(new Step(log, "a"));
        fx.Queue(new Step(log, "b"));
        fx.Queue(new DelayEffect(0.1f));
        fx.Queue(new Other(log, "x"));
        fx.Queue(new Other(log, "y"));
        fx.Queue(new Step(log, "c", 1));
        Assert.True(fx.IsPlayingFX());

        fx.Update(board);   // instant effects chain in one update, the delay holds the rest
        Assert.Equal(new[] { "a", "b" }, log);
        fx.RemoveEffectsOfType<Other>();   // both adjacent pending ones go

        board.Pause();
        for (int i = 0; i < 30; i++) fx.Update(board);
        board.Unpause();
        Assert.Equal(new[] { "a", "b" }, log);

        for (int i = 0; i < 5; i++) fx.Update(board);   // under 0.1 s at 60 frames a second
        Assert.Equal(new[] { "a", "b" }, log);
        for (int i = 0; i < 3 && log.Count < 3; i++) fx.Update(board);
        Assert.Equal(new[] { "a", "b", "c" }, log);
        Assert.True(fx.IsPlayingFX());   // c runs one more update
        fx.Update(board);
        Assert.False(fx.IsPlayingFX());
    }

    [Fact]
    public void TokenQueue_OrderNextTokenAndForcedTokensOnUndo()
    {
        Open(3);    // one token: the other slots are forced empty
        TokenManager tokens = Board.GetTokenManager();
        Assert.Equal(_, tokens.GetToken(1).GetRuneType(0));
        Assert.Equal(_, tokens.GetToken(2).GetRuneType(1));

        Open(5);    // three tokens, in the puzzle's order
        tokens = Board.GetTokenManager();
        List<PuzzleInfo.TokenInfo> list = Info.TrainingPuzzles[5].Tokens;
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(list[i].HorizontalRuneType, tokens.GetToken(i).GetRuneType(0));
            Assert.Equal(list[i].VerticalRuneType, tokens.GetToken(i).GetRuneType(1));
        }

        Host.Tap(TileName(2, 1));   // a free tile; the queue moves up and the last slot empties
        Host.RunSeconds(2f);
        Assert.Equal(list[1].HorizontalRuneType, tokens.GetToken(0).GetRuneType(0));
        Assert.Equal(list[2].VerticalRuneType, tokens.GetToken(1).GetRuneType(1));
        Assert.Equal(_, tokens.GetToken(2).GetRuneType(0));

        Host.Tap("UndoButton");     // the saved tokens are forced back, each into its slot
        Host.RunSeconds(2f);
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(list[i].HorizontalRuneType, tokens.GetToken(i).GetRuneType(0));
            Assert.Equal(list[i].VerticalRuneType, tokens.GetToken(i).GetRuneType(1));
        }
    }
}
