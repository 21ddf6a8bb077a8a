// Stand-in for the Google Play services plugin (Android Native): GooglePlayManager. Not the service; only what the game calls.
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Leaderboards and achievements of the signed-in player, kept in memory: each leaderboard keeps
/// the player's best score, and unlocked achievements are kept in the order they were unlocked.
/// Showing a list prints it. Requests made while not signed in are refused.
/// </summary>
public class GooglePlayManager
{
    public static event Action<GooglePlayResult> ActionAchievementsLoaded;

    private static GooglePlayManager s_Instance;

    public static GooglePlayManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new GooglePlayManager();
            }
            return s_Instance;
        }
    }

    private Dictionary<string, long> m_Scores = new Dictionary<string, long>();
    private List<string> m_UnlockedAchievements = new List<string>();

    /// <summary>
    /// Best score per leaderboard id.
    /// </summary>
    public IReadOnlyDictionary<string, long> Scores { get { return m_Scores; } }
    public IReadOnlyList<string> UnlockedAchievements { get { return m_UnlockedAchievements; } }
    /// <summary>
    /// The text printed by the last ShowLeaderBoard or ShowAchievementsUI, null before any.
    /// </summary>
    public string LastShownText { get; private set; }

    /// <summary>
    /// The result is sent before this returns: a success when signed in.
    /// </summary>
    public void LoadAchievements()
    {
        GooglePlayResult result = new GooglePlayResult(IsConnected());
        Action<GooglePlayResult> handlers = ActionAchievementsLoaded;
        if (handlers != null)
        {
            handlers(result);
        }
    }

    public void SubmitScore(string leaderboardName, long score)
    {
        if (!IsConnected())
        {
            Console.WriteLine("Google Play: not signed in, score not submitted");
            return;
        }

        long best;
        if (!m_Scores.TryGetValue(leaderboardName, out best) || score > best)
        {
            m_Scores[leaderboardName] = score;
        }
        Console.WriteLine("Google Play: score " + score + " submitted to " + leaderboardName);
    }

    public void UnlockAchievement(string achievementName)
    {
        if (!IsConnected())
        {
            Console.WriteLine("Google Play: not signed in, achievement not unlocked");
            return;
        }

        if (!m_UnlockedAchievements.Contains(achievementName))
        {
            m_UnlockedAchievements.Add(achievementName);
            Console.WriteLine("Google Play: achievement unlocked: " + achievementName);
        }
    }

    public void ShowLeaderBoard(string leaderboardName)
    {
        StringBuilder text = new StringBuilder();
        text.Append("Google Play leaderboard ").Append(leaderboardName).Append(":");
        long score;
        if (m_Scores.TryGetValue(leaderboardName, out score))
        {
            text.Append("\n  1. ").Append(GooglePlayConnection.LOCAL_PLAYER_NAME).Append(": ").Append(score);
        }
        else
        {
            text.Append("\n  (no score yet)");
        }
        Show(text.ToString());
    }

    public void ShowAchievementsUI()
    {
        StringBuilder text = new StringBuilder();
        text.Append("Google Play achievements of ").Append(GooglePlayConnection.LOCAL_PLAYER_NAME).Append(":");
        if (m_UnlockedAchievements.Count == 0)
        {
            text.Append("\n  (none unlocked yet)");
        }
        for (int i = 0; i < m_UnlockedAchievements.Count; ++i)
        {
            text.Append("\n  ").Append(m_UnlockedAchievements[i]);
        }
        Show(text.ToString());
    }

    private void Show(string text)
    {
        if (!IsConnected())
        {
            Console.WriteLine("Google Play: not signed in");
            return;
        }

        LastShownText = text;
        Console.WriteLine(text);
    }

    private static bool IsConnected()
    {
        return GooglePlayConnection.Instance.IsConnected;
    }

    /// <summary>
    /// For tests: signed out, no scores, no achievements and no one listening, as when the
    /// program starts.
    /// </summary>
    public static void ResetForTest()
    {
        ActionAchievementsLoaded = null;
        s_Instance = null;
        GooglePlayConnection.ResetForTest();
    }
}
