using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

/// <summary>
/// The rules generated puzzles and hints rest on: the analyser, the generator, the difficulty and
/// the threaded generator, with the game's own data as GameInfo loaded it.
/// </summary>
public class PuzzleRulesTests : GameTest
{
    const RuneType C1 = RuneType.Color1, C2 = RuneType.Color2, N = RuneType.None;

    /// <summary>
    /// Plays a solution on copies of the puzzle's board with the game's rules, checking each move
    /// is allowed; true when the board is clear after the last move and not before.
    /// </summary>
    internal static bool Replay(PuzzleInfo puzzle, PuzzleSolution solution)
    {
        RuneType[] h = (RuneType[])puzzle.HRunes.Clone(), v = (RuneType[])puzzle.VRunes.Clone();
        bool[] shape = puzzle.BoardShape;
        for (int i = 0; i < solution.Moves.Count; ++i)
        {
            if (IsEmpty(h, v)) { return false; }
            PuzzleSolution.Move move = solution.Moves[i];
            PuzzleInfo.TokenInfo token = puzzle.Tokens[i];
            int s = move.SourceTile, d = move.DestTile;
            Assert.True(shape[d], "move onto a missing tile");
            int filled = d;
            if (s >= 0)
            {
                // The runes of s move to d, on axes d has free; the token fills s.
                Assert.True(shape[s] && s != d && (h[s] != N || v[s] != N), "drag from an empty tile");
                Assert.False((h[s] != N && h[d] != N) || (v[s] != N && v[d] != N), "drag onto a taken axis");
                if (h[s] != N) { h[d] = h[s]; }
                if (v[s] != N) { v[d] = v[s]; }
                filled = s;
            }
            else
            {
                Assert.True(h[d] == N && v[d] == N, "drop onto a taken tile");
            }
            h[filled] = move.Rotate ? token.VerticalRuneType : token.HorizontalRuneType;
            v[filled] = move.Rotate ? token.HorizontalRuneType : token.VerticalRuneType;
            PuzzleAnalyser.ClearLines(shape, h, v);
        }
        return IsEmpty(h, v);
    }

    static bool IsEmpty(RuneType[] h, RuneType[] v)
    {
        return h.All(r => r == N) && v.All(r => r == N);
    }

    internal static bool SamePuzzle(PuzzleInfo a, PuzzleInfo b)
    {
        return a.BoardShape.SequenceEqual(b.BoardShape) && a.HRunes.SequenceEqual(b.HRunes) && a.VRunes.SequenceEqual(b.VRunes)
            && a.Tokens.SequenceEqual(b.Tokens) && a.SwitchCorners == b.SwitchCorners;
    }

    internal static PuzzleInfo GenerateAsync(RandomPuzzleSettings settings, int index)
    {
        PuzzleInfo result = null;
        using (ManualResetEventSlim done = new ManualResetEventSlim())
        {
            new AsyncPuzzleGenerator(settings, index, p => { result = p; done.Set(); });
            Assert.True(done.Wait(20000), "no puzzle delivered for " + index);
        }
        return result;
    }

    static string Describe(PuzzleSolution s)
    {
        return string.Join(" ", s.Moves.Select(m => m.SourceTile + ">" + m.DestTile + (m.Rotate ? "r" : "")));
    }

    [Fact]
    public void Analyser_FindsEveryDropAndDragOfASmallPuzzle_AndTheyReplay()
    {
        // One row, runes 1 1 _; token (1,2): dropping on the gap, or dragging either rune onto it
        // while the token fills its tile, clears the row and the one-tile column; turned, nothing.
        PuzzleInfo row = new PuzzleInfo
        {
            BoardShape = new[] { false, false, false, true, true, true, false, false, false },
            HRunes = new[] { N, N, N, C1, C1, N, N, N, N },
            VRunes = new RuneType[9],
            Tokens = { new PuzzleInfo.TokenInfo(C1, C2) },
        };
        List<PuzzleSolution> solutions = PuzzleAnalyser.GetSolutions(row);
        Assert.Equal(new[] { "-1>5", "3>5", "4>5" }, solutions.Select(Describe).OrderBy(t => t));

        // Two tokens, a drag and turns (the last training puzzle's board): every solution is
        // distinct and plays out to a clear board on its last move.
        PuzzleInfo puzzle = Info.TrainingPuzzles.Last();
        solutions = PuzzleAnalyser.GetSolutions(puzzle);
        Assert.NotEmpty(solutions);
        Assert.Contains(solutions, s => s.Moves.Any(m => m.SourceTile >= 0));
        Assert.Equal(solutions.Count, solutions.Select(Describe).Distinct().Count());
        Assert.All(solutions, s => Assert.True(Replay(puzzle, s), Describe(s)));
    }

    [Fact]
    public void ClearLines_ClearsOnlyFullSingleColourLines_SkippingMissingTiles()
    {
        bool[] full = Enumerable.Repeat(true, 9).ToArray();
        // Row 0 all colour 1, row 1 mixed, row 2 with a gap; column 2 all colour 2 (vertical).
        RuneType[] h = { C1, C1, C1, C1, C2, C1, C2, C2, N };
        RuneType[] v = { N, N, C2, C1, N, C2, N, N, C2 };
        PuzzleAnalyser.ClearLines(full, h, v);
        Assert.Equal(new[] { N, N, N, C1, C2, C1, C2, C2, N }, h);
        Assert.Equal(new[] { N, N, N, C1, N, N, N, N, N }, v);

        // A missing tile doesn't count: row 2 without its last tile is complete; a column with no
        // tiles has no type.
        bool[] holed = { true, true, false, true, true, false, true, true, false };
        Assert.Equal(C2, PuzzleAnalyser.GetRowRuneType(holed, h, 2));
        Assert.Equal(N, PuzzleAnalyser.GetColRuneType(holed, new[] { C1, C1, C1, C1, C1, C1, C1, C1, C1 }, 2));
        Assert.Equal(N, PuzzleAnalyser.GetColRuneType(full, v, 0));
    }

    [Fact]
    public void Generator_KeepsSolutionCountsInBounds_NoShortcuts_SameSeedSamePuzzle()
    {
        RandomPuzzleSettings settings = Info.RandomPuzzleSettings;
        bool[] holed = settings.BoardShapes.Select(b => b.Shape).First(s => s.Contains(false));
        int seed = 0;
        foreach (RandomPuzzleSettings.DifficultySettings d in settings.Settings)
        {
            foreach (bool[] shape in new[] { null, holed })
            {
                PuzzleInfo puzzle = null;
                for (int tries = 0; puzzle == null && tries < 400; ++tries)
                {
                    puzzle = PuzzleGenerator.Generate(new Random(++seed), shape, RandomPuzzleSettings.MIN_TOKENS, RandomPuzzleSettings.MAX_TOKENS, d.MinSolutions, d.MaxSolutions, RandomPuzzleSettings.MAX_COLORS, d.DragProbability);
                }
                Assert.NotNull(puzzle);
                Assert.InRange(puzzle.Solutions.Count, d.MinSolutions, d.MaxSolutions);
                Assert.Equal(puzzle.Solutions.Count, PuzzleAnalyser.GetSolutions(puzzle).Count);
                Assert.Equal(3, puzzle.Tokens.Count);
                Assert.True(shape == null || puzzle.BoardShape.SequenceEqual(shape));

                // No line is complete before the first move, and every solution needs all tokens.
                RuneType[] h = (RuneType[])puzzle.HRunes.Clone(), v = (RuneType[])puzzle.VRunes.Clone();
                PuzzleAnalyser.ClearLines(puzzle.BoardShape, h, v);
                Assert.Equal(puzzle.HRunes, h);
                Assert.Equal(puzzle.VRunes, v);
                Assert.All(puzzle.Solutions, s => Assert.True(s.Moves.Count == 3 && Replay(puzzle, s), Describe(s)));

                // Colours are numbered in order of first appearance, board first.
                RuneType[] seen = puzzle.BoardShape.Select((_, i) => new[] { puzzle.HRunes[i], puzzle.VRunes[i] }).SelectMany(p => p)
                    .Concat(puzzle.Tokens.SelectMany(t => new[] { t.HorizontalRuneType, t.VerticalRuneType })).Where(r => r != N).Distinct().ToArray();
                Assert.Equal(Enumerable.Range(1, seen.Length).Select(i => (RuneType)i), seen);

                PuzzleInfo again = PuzzleGenerator.Generate(new Random(seed), shape, RandomPuzzleSettings.MIN_TOKENS, RandomPuzzleSettings.MAX_TOKENS, d.MinSolutions, d.MaxSolutions, RandomPuzzleSettings.MAX_COLORS, d.DragProbability);
                Assert.True(SamePuzzle(puzzle, again));
            }
        }
    }

    class FixedRandom : Random
    {
        public int Value;
        public override int Next(int minValue, int maxValue) { return Value; }
    }

    [Fact]
    public void GetDifficulty_MovesFromTheEasierToTheHarderRating_AsTheIndexGrows()
    {
        RandomPuzzleSettings settings = Info.RandomPuzzleSettings;
        FixedRandom random = new FixedRandom();
        Func<int, PuzzleDifficulty, int> count = (index, difficulty) =>
        {
            int n = 0;
            for (random.Value = 0; random.Value < 100; ++random.Value)
            {
                if (settings.GetDifficulty(random, index) == difficulty) { ++n; }
            }
            return n;
        };
        int easier = settings.EasierDifficultyLevel, harder = settings.HarderDifficultyLevel;
        foreach (var level in new[] { (easier, settings.EasierDifficultyRating), (harder, settings.HarderDifficultyRating) })
        {
            float rating = level.Item2;
            Assert.InRange(count(level.Item1, PuzzleDifficulty.Hard), rating * 100 - 1, rating * 100 + 1);
            Assert.InRange(count(level.Item1, PuzzleDifficulty.Normal), (1 - rating) * rating * 100 - 1, (1 - rating) * rating * 100 + 1);
        }

        // Before the easier level and past the harder one the shares stay put; between, hard
        // puzzles grow and easy ones shrink with the index.
        int[] indices = { 0, easier, (easier + harder) / 2, harder, harder * 3 };
        int[] hard = indices.Select(i => count(i, PuzzleDifficulty.Hard)).ToArray();
        int[] easy = indices.Select(i => count(i, PuzzleDifficulty.Easy)).ToArray();
        Assert.Equal(hard[0], hard[1]);
        Assert.Equal(hard[3], hard[4]);
        Assert.True(hard[1] < hard[2] && hard[2] < hard[3], string.Join(",", hard));
        Assert.True(easy[1] > easy[2] && easy[2] > easy[3], string.Join(",", easy));
    }

    [Fact]
    public void AsyncGenerator_CancelStopsItWithoutDelivering()
    {
        RandomPuzzleSettings settings = Info.RandomPuzzleSettings;
        int index = Info.TrainingPuzzles.Count + 3;

        // Settings no puzzle can meet keep the worker retrying until Cancel; then it ends without
        // delivering.
        RandomPuzzleSettings impossible = new RandomPuzzleSettings
        {
            Settings = settings.Settings.Select(_ => new RandomPuzzleSettings.DifficultySettings { MinSolutions = 1, MaxSolutions = 0 }).ToArray(),
            BoardShapes = settings.BoardShapes,
        };
        int delivered = 0;
        AsyncPuzzleGenerator generator = new AsyncPuzzleGenerator(impossible, index, p => Interlocked.Increment(ref delivered));
        Thread worker = (Thread)typeof(AsyncPuzzleGenerator).GetField("m_Thread", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(generator);
        Thread.Sleep(100);
        generator.Cancel();
        Assert.True(worker.Join(5000), "the worker kept running after Cancel");
        Assert.Equal(0, delivered);
    }

    [Fact]
    public void TrainingPuzzles_AreAllSolvable_WithTheirOwnRestrictions()
    {
        // GameInfo filled the solutions at start; each plays out, and one of them keeps to the
        // puzzle's disabled turn or drag.
        Assert.NotEmpty(Info.TrainingPuzzles);
        foreach (PuzzleInfo puzzle in Info.TrainingPuzzles)
        {
            Assert.NotEmpty(puzzle.Solutions);
            Assert.All(puzzle.Solutions, s => Assert.True(Replay(puzzle, s), Describe(s)));
            Assert.Contains(puzzle.Solutions, s => s.Moves.Select((m, i) =>
                (!puzzle.DisableDrag || m.SourceTile < 0)
                && (!puzzle.DisableTurn || !m.Rotate || puzzle.Tokens[i].HorizontalRuneType == puzzle.Tokens[i].VerticalRuneType)).All(ok => ok));
        }
    }
}
