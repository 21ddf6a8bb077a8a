/// <summary>
/// Members are numbered by position, so reordering changes stored values. UseHintsTotal is 0 and
/// the default.
/// </summary>
public enum MissionType
{
    /// <summary>
    /// Hints used in total by the player
    /// </summary>
    UseHintsTotal,

    /// <summary>
    /// Hints used in the current game
    /// </summary>
    UseHintsGame,

    /// <summary>
    /// Puzzles cleared total
    /// </summary>
    ClearPuzzles,

    /// <summary>
    /// Mission Time Attack
    /// </summary>
    TimeAttack,

    /// <summary>
    /// Clear lines
    /// </summary>
    ClearLines,

    /// <summary>
    /// Drop tiles
    /// </summary>
    Drops,
    Turns,
    Moves,
    Merges
}
/// <summary>
/// An unset status is 0, which reads as InProgress.
/// </summary>
public enum MissionStatus
{
    InProgress,
    Success,
    Failed
}
public enum RewardType
{
    PuzzleCleared,
    DailyGift,
    MissionComplete,
    TotalCredits
}
