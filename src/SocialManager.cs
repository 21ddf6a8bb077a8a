/*
 * Connects to Google Play Games and uses the result to decide whether leaderboard and achievement
 * calls are made; each public action returns early until a successful connection has been
 * reported. OnAuthenticate starts this. The first success loads achievements once, then reports
 * every skin already unlocked again as an achievement.
 */
using UnityEngine;
using System.Xml.Serialization;

public class SocialManager
{
	private bool m_Authenticated;
	private bool m_UpdatedAchievements;

	private string[] ACHIEVEMENT_NAMES = new string[] {
		"achievement_aviation",
		"achievement_bloody_mary",
		"achievement_black_russian",
		"achievement_gin__tonic",
		"achievement_screwdriver",
		"achievement_blue_lagoon",
		"achievement_margarita",
		"achievement_singapore_sling",
		"achievement_manhattan",
		"achievement_daiquiri",
		"achievement_pink_lady",
		"achievement_mint_julep",
		"achievement_blueberry_fizz",
		"achievement_hurricane",
		"achievement_pia_colada",
		"achievement_melon_ball",
		"achievement_apricot_brandy_sour",
		"achievement_dark__stormy",
		"achievement_tequila_sunrise",
	};

	public void OnAuthenticate()
	{
		m_Authenticated = false;
		// Removing before adding keeps repeated calls from subscribing the handler twice.
		GooglePlayConnection.ActionConnectionResultReceived -= OnAuthenticated;
		GooglePlayConnection.ActionConnectionResultReceived += OnAuthenticated;
		GooglePlayConnection.Instance.Connect();
	}

	private void OnAuthenticated(GooglePlayConnectionResult result)
	{
		bool authenticated = result.IsSuccess;
		// Only a change of state acts; m_UpdatedAchievements is never reset, so achievements load
		// at most once per instance.
		if (authenticated != m_Authenticated)
		{
			m_Authenticated = authenticated;
			if (m_Authenticated && !m_UpdatedAchievements) 
			{
				m_UpdatedAchievements = true;
				GooglePlayManager.ActionAchievementsLoaded += OnAchievementsLoaded;
				GooglePlayManager.Instance.LoadAchievements();
			}
		}
	}
	
	private void OnAchievementsLoaded(GooglePlayResult result)
	{
		// Unsubscribing at once makes this handler run for one load only.
		GooglePlayManager.ActionAchievementsLoaded -= OnAchievementsLoaded;
		if (result.IsSucceeded)
		{
			int lastUnlockedSkinIndex = GameInfo.Instance.GetLastUnlockedSkinIndex();
			for (int i = 1; i <= lastUnlockedSkinIndex; ++i)
				OnSkinUnlocked(i);
		}
	}
	
	public void OnPuzzleCompleted(int index)
	{
		if (!m_Authenticated) return;
		// Submits the zero-based index plus one, so puzzle 0 scores 1.
		GooglePlayManager.Instance.SubmitScore("leaderboard_completed_puzzles", index+1);
	}
	
	public void OnSkinUnlocked(int index)
	{
		if (!m_Authenticated) return;
		// Skin 1 maps to the first of the 19 names; indices outside 1 to 19 fall outside the
		// array.
		GooglePlayManager.Instance.UnlockAchievement(ACHIEVEMENT_NAMES[index - 1]);
	}
	
	public bool IsAuthenticated() { return m_Authenticated; }
	
	public void OnShowLeaderboard()
	{
		if (!m_Authenticated) return;
		GooglePlayManager.Instance.ShowLeaderBoard("leaderboard_completed_puzzles");
	}
	
	public void OnShowAchievements()
	{
		if (!m_Authenticated) return;
		GooglePlayManager.Instance.ShowAchievementsUI();
	}
}
