using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

// The game keeps static singletons, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as a player would: a reset engine, a fresh save folder, MainScene loaded and the
/// intro played out, then the host's input.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder;

    protected GameTest()
    {
        SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        ResetServices();
        Launch();
    }

    /// <summary>
    /// Resets the engine and loads the game with the same save folder, as a restart would.
    /// </summary>
    protected void Launch(float seconds = 6f)
    {
        Host.Reset();
        Host.SetPersistentDataPath(SaveFolder);
        Host.Load(typeof(MainScene).Assembly);
        Host.RunSeconds(seconds);
        WaitForPuzzle();
    }

    /// <summary>
    /// A generated puzzle is made on its own thread in real time, while the frames here run at once:
    /// runs frames, a little apart, until the game has its puzzle and shows its buttons or its
    /// tutorial.
    /// </summary>
    protected static void WaitForPuzzle()
    {
        PuzzleManager manager = Panel.GetPuzzleManager();
        Stopwatch clock = Stopwatch.StartNew();
        while ((manager.GetPuzzleInfo() == null || !Panel.IsUIVisible() && !Panel.TutorialPanel.IsOpened()) && clock.ElapsedMilliseconds < 20000)
        {
            Thread.Sleep(10);
            Host.RunFrame();
        }
    }

    protected static void ResetServices()
    {
        Billing.Store.ResetForTest();
        UnityEngine.Advertisements.Advertisement.ResetForTest();
        GooglePlayManager.ResetForTest();
        AndroidSocialGate.ResetForTest();
    }

    protected static GameInfo Info { get { return GameInfo.Instance; } }

    protected static GamePanel Panel { get { return CanvasManager.Instance.GamePanel; } }

    protected static Board Board { get { return Panel.Board; } }

    protected static Tile TileAt(int x, int y)
    {
        return Board.GetTileAtNoCheck(x, y);
    }

    protected static string TileName(int x, int y)
    {
        return "Tile(" + x + "," + y + ")";
    }

    /// <summary>
    /// The index (x + 3y) of the first tile on the board with no rune.
    /// </summary>
    protected static int FreeTile()
    {
        return Enumerable.Range(0, 9).First(i => TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).IsAvailable() && TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).GetRuneType(0) == RuneType.None && TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).GetRuneType(1) == RuneType.None);
    }

    protected static void AssertRunes(int x, int y, RuneType h, RuneType v)
    {
        Assert.Equal(h, TileAt(x, y).GetRuneType(0));
        Assert.Equal(v, TileAt(x, y).GetRuneType(1));
    }

    /// <summary>
    /// The board has the puzzle's shape and runes.
    /// </summary>
    protected static void AssertBoardShows(PuzzleInfo puzzle)
    {
        for (int i = 0; i < 9; i++)
        {
            Assert.Equal(puzzle.BoardShape[i], TileAt(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE).IsAvailable());
            AssertRunes(i % Board.BOARD_SIZE, i / Board.BOARD_SIZE, puzzle.HRunes[i], puzzle.VRunes[i]);
        }
    }

    protected static Token ActiveToken
    {
        get { return Board.GetTokenManager().GetActiveToken(); }
    }

    protected static bool Shows(string text)
    {
        return Host.VisibleTexts().Any(t => t.Contains(text));
    }

    /// <summary>
    /// Sets the current puzzle through the stored progress, then restarts so the game opens on it.
    /// </summary>
    protected void RestartAt(int puzzleIndex, float seconds = 6f)
    {
        Info.SetCurrentPuzzleIndex(puzzleIndex);
        Launch(seconds);
    }

    /// <summary>
    /// Opens a puzzle (forward only: a restart opens the last unlocked one), taps its tutorial
    /// texts away and waits until the board takes input.
    /// </summary>
    protected void Open(int puzzle)
    {
        RestartAt(puzzle);
        CloseTutorial();
        for (int i = 0; i < 10 && Board.IsInputLocked(); i++)
        {
            Host.RunSeconds(1f);
        }
        Assert.False(Board.IsInputLocked());
    }

    /// <summary>
    /// Taps the open tutorial's texts away, as a player would.
    /// </summary>
    protected static void CloseTutorial()
    {
        for (int i = 0; i < 10 && Panel.TutorialPanel.IsOpened(); i++)
        {
            Host.Tap("TutorialPanel");
            Host.RunSeconds(1f);
        }
    }

    public void Dispose()
    {
        Host.Reset();
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
    }
}
