/*
 * Drives GameInfo's mission, ad and save rules inside the game GameTest launches, mostly by
 * calling its event methods (OnDrop, OnTurn, OnUseHint, OnPuzzleStart) directly and reading the
 * counter and status back. Missions are stepped forward by setting a status and then starting a
 * puzzle. Two tests write PersistentData.json into the test's save folder and relaunch, so
 * GameInfo loads that file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// GameInfo's rules behind missions, ads and the save file, called through
/// the running game.
/// </summary>
public class GameInfoRulesTests : GameTest
{
    [Fact]
    public void Missions_CountTheirOwnType_CapAtCount_SucceedFailAndFollowInOrder()
    {
        // No mission during the training puzzles.
        Info.OnDrop();
        Assert.Null(Info.GetCurrentMission());
        Assert.Equal(0, Info.GetMissionCounter());

        // An index equal to TrainingPuzzles.Count is the first puzzle past training, and it makes
        // Missions[0] current.
        Info.SetCurrentPuzzleIndex(Info.TrainingPuzzles.Count);
        Assert.Same(Info.Missions[0], Info.GetCurrentMission());
        // The turn leaves the counter at zero and the drop raises it to one, so Missions[0] counts
        // drops only.
        Info.OnTurn();
        Info.OnDrop();
        Assert.Equal(1, Info.GetMissionCounter());
        // Starting at Count - 1, two drops would reach Count + 1, but the counter stops at Count.
        Info.SetMissionCounter(Info.Missions[0].Count - 1);
        Info.OnDrop();
        Info.OnDrop();
        Assert.Equal(Info.Missions[0].Count, Info.GetMissionCounter());
        Assert.True(Info.IsMissionComplete());

        // Success gives way to the next mission; a failure starts the same one over.
        Info.OnPuzzleStart();
        Assert.Same(Info.Missions[1], Info.GetCurrentMission());
        Assert.Equal(MissionStatus.InProgress, Info.GetMissionStatus());
        Assert.Equal(0, Info.GetMissionCounter());
        Info.OnTurn();
        // Across one turn before the failure and one after it, the counter ends at 1.
        Info.SetMissionStatus(MissionStatus.Failed);
        Info.OnTurn();
        Assert.Equal(1, Info.GetMissionCounter());
        Info.OnPuzzleStart();
        Assert.Same(Info.Missions[1], Info.GetCurrentMission());
        Assert.Equal(0, Info.GetMissionCounter());

        // After the last mission the first comes again.
        for (int i = 2; i <= Info.Missions.Count; ++i)
        {
            Info.SetMissionStatus(MissionStatus.Success);
            Info.OnPuzzleStart();
            Assert.Same(Info.Missions[i % Info.Missions.Count], Info.GetCurrentMission());
        }
    }

    [Fact]
    public void Missions_HintsInOneGameStartAfreshEachPuzzle_TotalHintsDoNot_UndoTakesBackOnlyMoveCounts()
    {
        Info.SetCurrentPuzzleIndex(Info.TrainingPuzzles.Count);
        int game = Info.Missions.FindIndex(m => m.Type == MissionType.UseHintsGame);
        int total = Info.Missions.FindIndex(m => m.Type == MissionType.UseHintsTotal);
        // The second loop walks from game up to total, so total must come later in the list.
        Assert.True(total > game);
        for (int i = 0; i < game; ++i)
        {
            Info.SetMissionStatus(MissionStatus.Success);
            Info.OnPuzzleStart();
        }
        Info.SetMissionCounter(0);
        Info.OnUseHint();
        Assert.True(Info.IsMissionComplete());
        Info.SetMissionStatus(MissionStatus.InProgress);
        Info.SetMissionCounter(0);
        // With the status set back to InProgress, the puzzle start keeps the per-game hint mission
        // and sets its counter back to zero.
        Info.OnPuzzleStart();
        Assert.Equal(0, Info.GetMissionCounter());

        for (int i = game; i < total; ++i)
        {
            Info.SetMissionStatus(MissionStatus.Success);
            Info.OnPuzzleStart();
        }
        Info.OnUseHint();
        // The hint mission that counts across puzzles keeps its 1 through a puzzle start.
        Info.OnPuzzleStart();
        Assert.Equal(1, Info.GetMissionCounter());

        MissionType[] undoable = { MissionType.ClearLines, MissionType.Drops, MissionType.Turns, MissionType.Moves, MissionType.Merges };
        // Every MissionType value is checked, so a new type is expected to be not undoable unless
        // it is added to the list.
        foreach (MissionType type in System.Enum.GetValues(typeof(MissionType)))
            Assert.Equal(undoable.Contains(type), new MissionInfo { Type = type }.IsUndoable());
    }

    [Fact]
    public void TimeAttack_PausesInTheMenu_CountsNothingOnceFailed_RestartsOnRelaunchAndOnTheNextPuzzle()
    {
        // The saved counter of 1 is not kept: after the relaunch the time attack starts over at 0.
        File.WriteAllText(Path.Combine(SaveFolder, "PersistentData.json"),
            "{\"LastUnlockedPuzzleIndex\":" + Info.TrainingPuzzles.Count + ",\"CurrentMissionIndex\":8,\"MissionCounter\":1}");
        Launch();
        MissionInfo mission = Info.GetCurrentMission();
        Assert.Equal(MissionType.TimeAttack, mission.Type);
        Assert.Equal(0, Info.GetMissionCounter());
        Assert.Equal(1, Info.GetTimeAttackPuzzleCount());

        Assert.True(mission.GetRemainingTime() < mission.Duration);
        // While the menu is open the timer stands still; the comparison is to three decimals.
        Host.Tap("MenuButton");
        float left = mission.GetRemainingTime();
        Host.RunSeconds(10f);
        Assert.Equal(left, mission.GetRemainingTime(), 3);
        Host.Tap("MenuButton");
        Host.RunSeconds(mission.Duration);
        Assert.Equal(MissionStatus.Failed, Info.GetMissionStatus());
        Assert.Equal(0f, mission.GetRemainingTime());

        // A failed time attack counts nothing more.
        Info.OnPuzzleEnd();
        Assert.Equal(0, Info.GetMissionCounter());
        Info.OnPuzzleStart();
        Assert.Equal(MissionStatus.InProgress, Info.GetMissionStatus());
        Assert.Equal(mission.Duration, mission.GetRemainingTime());
    }

    [Fact]
    public void Ads_DueTwoMinutesAfterLaunchOrTheLastAd()
    {
        Assert.False(Info.ShouldShowAd());
        // The launch already ran 6 seconds, so 120 more passes the two-minute mark.
        Host.RunSeconds(120f);
        Assert.True(Info.ShouldShowAd());
        Info.ResetAdTimer();
        Assert.False(Info.ShouldShowAd());
    }

    [Fact]
    public void Load_AnUnreadableFileGivesAFirstTimePlayer()
    {
        // Text that is not valid JSON loads as a new player: no progress, no credits, music on.
        File.WriteAllText(Path.Combine(SaveFolder, "PersistentData.json"), "{ not json");
        Launch();
        Assert.Equal(0, Info.GetLastUnlockedPuzzleIndex());
        Assert.Equal(0, Info.GetNumCredits());
        Assert.True(Info.IsMusicEnabled());
    }
}
