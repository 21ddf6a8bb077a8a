/*
 * Long play-throughs of services and persistence, built on helpers that wait for the board, replay
 * the first stored solution with real taps and drags, and poll until a condition holds. LaunchWith
 * writes a save file and then relaunches, so a test can start from chosen progress. Solve chains
 * WaitForBoard, Play and a wait for the end panel. The tests check the game's state and what the
 * service objects (GooglePlayManager, AndroidSocialGate, Advertisement, Billing.Store) recorded.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Missions, Google Play, share, rate, ads and remove-ads, the credits panel and
/// the progress kept across a restart, played through MainScene and the host's input.
/// </summary>
public class ServiceTests : GameTest
{
    internal static EndGamePanel End { get { return CanvasManager.Instance.EndGamePanel; } }

    /// <summary>
    /// Advances time in 0.1 s steps until done() is true or the time limit passes. A condition that
    /// is still false at the end fails the assertion.
    /// </summary>
    internal static void RunUntil(Func<bool> done, float seconds = 20f)
    {
        for (float t = 0f; t < seconds && !done(); t += 0.1f)
            Host.RunSeconds(0.1f);
        Assert.True(done());
    }

    /// <summary>Waits for the board and closes the tutorial, so that input is free.</summary>
    internal static void WaitForBoard()
    {
        Host.RunSeconds(5f);
        WaitForPuzzle();
        // Polls until the puzzle info is present and the board reports ready, because a generated
        // puzzle can arrive later than the fixed 5 s wait.
        RunUntil(() => Panel.GetPuzzleManager().GetPuzzleInfo() != null && Board.IsReady());
        CloseTutorial();
        // Closing the tutorial can leave input locked briefly, so this waits for the lock to clear
        // before any move.
        RunUntil(() => !Board.IsInputLocked());
    }

    /// <summary>Plays the given moves of the puzzle's first solution with taps and drags.</summary>
    internal static void Play(int from, int count)
    {
        // The moves always come from the first stored solution, so Play needs a puzzle with at
        // least one solution.
        var moves = Panel.GetPuzzleManager().GetPuzzleInfo().Solutions[0].Moves;
        foreach (PuzzleSolution.Move move in moves.Skip(from).Take(count))
        {
            // Tapping the active token turns it. The tap is done only when the token's rotation
            // differs from what the move needs.
            if (move.Rotate != ActiveToken.IsRotated())
            {
                Host.Tap(ActiveToken.gameObject);
                Host.RunSeconds(0.5f);
            }
            // Tile index to coordinates: x = index % BOARD_SIZE, y = index / BOARD_SIZE.
            string dest = TileName(move.DestTile % Board.BOARD_SIZE, move.DestTile / Board.BOARD_SIZE);
            // A negative source means a drop from the queue. Otherwise the move drags the source
            // tile's runes onto the destination.
            if (move.SourceTile < 0)
                Host.Tap(dest);
            else
                Host.Drag(TileName(move.SourceTile % Board.BOARD_SIZE, move.SourceTile / Board.BOARD_SIZE), dest);
            Host.RunSeconds(0.8f);
        }
    }

    /// <summary>Solves the current puzzle and waits until the end panel offers "next".</summary>
    internal static void Solve()
    {
        WaitForBoard();
        // Take(99) stops at the solution's last move, so this plays the whole solution.
        Play(0, 99);
        RunUntil(() => End.gameObject.activeSelf);
        Host.RunSeconds(5f);
    }

    /// <summary>Restarts on a save file holding the given fields.</summary>
    void LaunchWith(string fields)
    {
        // The fields are wrapped in braces, so "\"A\":1" becomes {"A":1}. Any field not written is
        // left out of the save file.
        File.WriteAllText(Path.Combine(SaveFolder, "PersistentData.json"), "{" + fields + "}");
        Launch();
    }

    static void TapNext()
    {
        Host.Tap("NextLevelButton");
        Host.RunSeconds(1f);
    }

    static bool Active(string name)
    {
        GameObject go = Host.FindAny(name);
        // activeInHierarchy is false when a parent is inactive, even if the object itself is
        // active.
        return go != null && go.activeInHierarchy;
    }

    static void ToggleMenu()
    {
        Host.Tap("MenuButton");
        Host.RunSeconds(1.5f);
    }

    [Fact]
    public void Missions_ShownCountedUndoneAndPaidThenTheNextFollows()
    {
        // Every skin unlocked, so that "next" goes on to the next puzzle.
        LaunchWith("\"LastUnlockedPuzzleIndex\":" + Info.TrainingPuzzles.Count + ",\"LastUnlockedSkinIndex\":" + (Info.Skins.Count - 1));
        WaitForBoard();
        ToggleMenu();
        Assert.Contains("Mission: drop 10 tokens (0/10)", Host.VisibleTexts());
        ToggleMenu();
        Assert.Equal("Drop 10 tokens: 0/10", Panel.MissionInfoText.text);

        // A drop counts and its undo takes the count back.
        Play(0, 1);
        Assert.Equal("Drop 10 tokens: 1/10", Panel.MissionInfoText.text);
        Host.Tap("UndoButton");
        Host.RunSeconds(1f);
        // The undo lowers the saved counter back to 0.
        Assert.Equal(0, Info.GetMissionCounter());

        // Nine drops already made: solving completes the mission, whose reward is counted in.
        Info.SetMissionCounter(9);
        int credits = Info.GetNumCredits();
        Solve();
        Assert.True(End.MissionComplete.gameObject.activeSelf);
        // The credit gain is checked as the exact sum of three fixed amounts.
        Assert.Equal(credits + 10 + 5 + 25, Info.GetNumCredits());
        TapNext();
        RunUntil(() => !End.gameObject.activeSelf);
        Host.RunSeconds(5f);
        // The next mission starts with its counter at zero.
        Assert.Equal("Turn tokens 5 times: 0/5", Panel.MissionInfoText.text);
    }

    [Fact]
    public void Missions_TimeAttackShowsTimerAndCountAndFailsWhenTimeRunsOut()
    {
        // Starting at mission index 8 gives the timed mission.
        LaunchWith("\"LastUnlockedPuzzleIndex\":" + Info.TrainingPuzzles.Count + ",\"CurrentMissionIndex\":8");
        WaitForBoard();
        Assert.Equal("Solve 2 puzzles in 3:00", Panel.MissionInfoText.text);
        Assert.True(Panel.TimerText.enabled);
        Assert.Equal("1/2", Panel.ProgressionText.text);

        Solve();
        TapNext();
        WaitForBoard();
        Assert.Equal("2/2", Panel.ProgressionText.text);
        // Some of the 3:00 has already passed, so the timer reads below three minutes.
        Assert.StartsWith("2:", Panel.TimerText.text);

        // Running the full 180 s uses up whatever time remains, so the mission fails and the timer
        // hides.
        Host.RunSeconds(180f);
        Assert.Equal(MissionStatus.Failed, Info.GetMissionStatus());
        Assert.False(Panel.TimerText.enabled);
        ToggleMenu();
        Assert.Contains(Host.VisibleTexts(), t => t.StartsWith("Mission failed"));
    }

    [Fact]
    public void GooglePlay_CompletedPuzzleGoesToTheLeaderboardAndTheButtonsOpenTheLists()
    {
        Solve();
        // Solving one puzzle submits a score of 1 to this leaderboard.
        Assert.Equal(1, GooglePlayManager.Instance.Scores["leaderboard_completed_puzzles"]);
        TapNext();
        WaitForBoard();

        ToggleMenu();
        Assert.True(Active("LeaderboardButton") && Active("AchievementsButton"));
        Host.Tap("LeaderboardButton");
        Assert.Contains("leaderboard_completed_puzzles", GooglePlayManager.Instance.LastShownText);
        Host.Tap("AchievementsButton");
        Assert.Contains("achievements", GooglePlayManager.Instance.LastShownText);
    }

    [Fact]
    public void Share_FacebookAndTwitterShareAMessageNamingThePuzzleAndItsPicture()
    {
        Solve();
        Host.Tap("FacebookButton");
        AndroidSocialGate.Share share = AndroidSocialGate.LastShare;
        Assert.Equal("facebook.katana", share.PackageNamePattern);
        Assert.StartsWith("I solved puzzle 1!", share.Message);

        // The picture is the share panel's snapshot: its background and its tiles are drawn.
        Color32[] pixels = Decode(share.Picture);
        SharePanel panel = Host.FindAny("SharePanel").GetComponent<SharePanel>();
        Assert.Contains((Color32)panel.GetComponent<UnityEngine.UI.Graphic>().color, pixels);
        Assert.Contains((Color32)panel.Tiles.First(t => t.enabled).color, pixels);

        // Puzzle 2's picture holds its own runes alone: its middle tile, which puzzle 1's row
        // crossed, is empty.
        TapNext();
        Solve();
        Host.Tap("TwitterButton");
        Assert.StartsWith("Puzzle 2 solved!", AndroidSocialGate.LastShare.Message);
        pixels = Decode(AndroidSocialGate.LastShare.Picture);
        Vector2 middle = Host.Centre(panel.Tiles[4].gameObject);
        // Screen y grows upward while the rows are stored top first, so the row is height - 1 - y,
        // with height = pixels.Length / Screen.width.
        Assert.Equal((Color32)panel.Tiles[4].color, pixels[(pixels.Length / Screen.width - 1 - (int)middle.y) * Screen.width + (int)middle.x]);
    }

    /// <summary>Reads back the stand-in's PNG: one IDAT, filter 0, RGBA rows, top row first.</summary>
    static Color32[] Decode(byte[] png)
    {
        // PNG layout: an 8-byte signature, then the IHDR chunk, whose 13 data bytes start at 16
        // (width at 16-19). This puts the next chunk's big-endian length at 33-36 and its data at
        // 41.
        int length = (png[33] << 24) | (png[34] << 16) | (png[35] << 8) | png[36];
        var raw = new MemoryStream();
        using (var z = new ZLibStream(new MemoryStream(png, 41, length), CompressionMode.Decompress))
            z.CopyTo(raw);
        byte[] b = raw.ToArray();
        int width = (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
        // Each row is one filter byte followed by width * 4 RGBA bytes. For width 2, pixel 3 is in
        // row 1 at offset 1*9 + 1 + 1*4 = 14.
        return Enumerable.Range(0, b.Length / (width * 4 + 1) * width)
            .Select(i => { int o = i / width * (width * 4 + 1) + 1 + i % width * 4; return new Color32(b[o], b[o + 1], b[o + 2], 255); })
            .ToArray();
    }

    [Fact]
    public void Rate_PanelAfterPuzzle30Once_RateOpensTheStoreAndDontCloses()
    {
        // Index 29 is puzzle 30, so solving it brings up the rate panel.
        RestartAt(29);
        Solve();
        TapNext();
        Assert.Contains("Enjoying the game? Please rate it!", Host.VisibleTexts());
        Host.Tap("RateButton");
        Host.RunSeconds(1f);
        // Single also checks that exactly one URL was opened.
        Assert.Equal("market://details?id=" + Application.bundleIdentifier, Host.OpenedUrls.Single());
        Assert.False(Active("RatePanel"));

        // The next puzzle follows, and finishing it asks nothing more.
        Solve();
        TapNext();
        Assert.False(Active("RatePanel"));

        // A new player: "don't" only closes the panel.
        LaunchWith("\"LastUnlockedPuzzleIndex\":29");
        // After the fresh launch, the player has not yet been asked, so the panel appears again.
        Solve();
        TapNext();
        Host.Tap("DontRateButton");
        Host.RunSeconds(1f);
        Assert.False(Active("RatePanel"));
        Assert.Empty(Host.OpenedUrls);
    }

    [Fact]
    public void Ads_ShownBetweenPuzzlesWhenDue_RemovedOnlyWhenPaid()
    {
        Solve();
        // Two minutes pass before "next", so that an ad is due at the change of puzzle.
        Host.RunSeconds(120f);
        TapNext();
        RunUntil(() => UnityEngine.Advertisements.Advertisement.ShownCount == 1);
        WaitForBoard();
        Assert.Equal("2", Panel.PuzzleNumberText.text);

        // The store answers not paid: ads stay on.
        ToggleMenu();
        Host.Tap("NoAdsButton");
        Host.RunSeconds(0.5f);
        Host.Tap("ConfirmNoAdsButton");
        Host.RunSeconds(1f);
        Assert.False(Info.GetHasNoAds());
        Assert.True(Active("NoAdsButton"));

        // This makes only the next purchase report as paid, so the first attempt above stays
        // unpaid.
        Billing.Store.AnswerNextPurchasePaidForTest();
        Host.Tap("NoAdsButton");
        Host.RunSeconds(0.5f);
        Host.Tap("ConfirmNoAdsButton");
        Host.RunSeconds(1f);
        Assert.True(Info.GetHasNoAds());
        ToggleMenu();
        // Closing and reopening the menu refreshes its buttons, so the remove-ads button is now
        // hidden.
        ToggleMenu();
        Assert.False(Active("NoAdsButton"));
        ToggleMenu();

        Solve();
        // The same wait as before now shows no ad, so the count stays at 1.
        Host.RunSeconds(120f);
        TapNext();
        WaitForBoard();
        Assert.Equal(1, UnityEngine.Advertisements.Advertisement.ShownCount);
    }

    [Fact]
    public void CreditsPanel_OpensFromTheMenuAndAnyPressClosesIt()
    {
        WaitForBoard();
        ToggleMenu();
        Host.Tap("CreditsButton");
        Host.RunSeconds(0.5f);
        Assert.True(Active("CreditsPanel"));
        // A press and release at 20 % of the width and 90 % of the height lands on the panel away
        // from any button.
        Host.Press(new Vector2(Screen.width * 0.2f, Screen.height * 0.9f));
        Host.Release();
        Host.RunSeconds(0.5f);
        Assert.False(Active("CreditsPanel"));
        Assert.True(Active("MainMenuPage"));
    }

    [Fact]
    public void ProgressKept_RestartBringsBackPuzzlesCreditsSettingsMissionAndHints()
    {
        Solve();
        TapNext();
        WaitForBoard();
        ToggleMenu();
        Host.Tap("OptionsButton");
        Host.RunSeconds(1f);
        Host.Tap("MusicToggle");
        ToggleMenu();

        // A generated puzzle: a drop counts for the mission and a hint is paid for.
        RestartAt(Info.TrainingPuzzles.Count);
        WaitForBoard();
        Host.Tap("HintButton");
        Host.RunSeconds(1f);
        Host.Tap("HintCreditsButton");
        Host.RunSeconds(1f);
        Play(0, 1);
        // The hint was paid for before the drop, and both are read back after the relaunch.
        Assert.Equal(1, Info.GetActivatedHints());
        int credits = Info.GetNumCredits();

        // The relaunch reloads the save file. The unlocked puzzle, credits, music setting, mission
        // counter and hints must all survive it.
        Launch();
        Assert.Equal(Info.TrainingPuzzles.Count, Info.GetLastUnlockedPuzzleIndex());
        Assert.Equal(credits, Info.GetNumCredits());
        Assert.False(Info.IsMusicEnabled());
        Assert.False(MusicManager.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(1, Info.GetMissionCounter());
        Assert.Equal(1, Info.GetActivatedHints());
        Assert.Equal("Drop 10 tokens: 1/10", Panel.MissionInfoText.text);
    }
}
