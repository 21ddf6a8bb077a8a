using UnityEngine;

/// <summary>
/// One mission: reach Count of its type. GameInfo.Missions is filled from Resources/Missions.json
/// and the missions follow one another in that order; the progress is kept by GameInfo (the
/// mission counter and status). A time attack asks for Count puzzles cleared within Duration
/// seconds of play.
/// </summary>
[System.Serializable]
public class MissionInfo
{
    public MissionType Type;
    public int Count = 1;
    /// <summary>
    /// Seconds allowed for a time attack; unused by the other types.
    /// </summary>
    public float Duration;

    /// <summary>
    /// Time attack seconds left; runtime state, never read from data.
    /// </summary>
    private float m_RemainingTime;

    /// <summary>
    /// One line for the menu: what to do and how far the player is.
    /// </summary>
    public string ToStringMenuPanel()
    {
        return Format("%MissionMenu" + Type);
    }

    /// <summary>
    /// The shorter line under the puzzle number, with the progress.
    /// </summary>
    public string ToStringGamePanel()
    {
        return Format("%MissionGame" + Type);
    }

    public float GetRemainingTime()
    {
        return m_RemainingTime;
    }

    /// <summary>
    /// Per-move counts are taken back by undo; hints and cleared puzzles are not.
    /// </summary>
    public bool IsUndoable()
    {
        switch (Type)
        {
            case MissionType.ClearLines:
            case MissionType.Drops:
            case MissionType.Turns:
            case MissionType.Moves:
            case MissionType.Merges:
                return true;

            default:
                return false;
        }
    }

    /// <summary>
    /// Gives the time attack its full Duration again.
    /// </summary>
    public void RestartTimer()
    {
        m_RemainingTime = Duration;
    }

    /// <summary>
    /// Runs the time attack's clock; returns false once no time is left.
    /// </summary>
    public bool UpdateTimer(float deltaTime)
    {
        m_RemainingTime = Mathf.Max(m_RemainingTime - deltaTime, 0.0f);
        return m_RemainingTime > 0.0f;
    }

    /// <summary>
    /// A finished or failed mission says so; one in progress shows its text with {count},
    /// {progress} and {time} filled in.
    /// </summary>
    private string Format(string tag)
    {
        GameInfo gameInfo = GameInfo.Instance;
        LocalizationManager localizationManager = LocalizationManager.Instance;

        MissionStatus status = gameInfo.GetMissionStatus();
        if (status == MissionStatus.Success)
        {
            tag = "%MissionSuccess";
        }
        else if (status == MissionStatus.Failed)
        {
            tag = "%MissionFailed";
        }

        int mins, secs;
        UIUtils.TimeToMinSec(Duration, out mins, out secs);

        string text = localizationManager.Localize(tag);
        text = text.Replace("{count}", Count.ToString());
        text = text.Replace("{progress}", gameInfo.GetMissionCounter().ToString());
        text = text.Replace("{time}", UIUtils.TimeToText(mins, secs));
        return text;
    }
}
