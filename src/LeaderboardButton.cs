/*
 * Shown only when the social manager reports authentication; a click asks the social manager to
 * show the leaderboard.
 */
using UnityEngine;

public class LeaderboardButton : BaseButton
{
	public void OnMenuOpen()
	{
		gameObject.SetActive(GameInfo.Instance.GetSocialManager().IsAuthenticated());
		SetInteractable(true);
	}

	public override void OnClick()
	{
		GameInfo.Instance.GetSocialManager().OnShowLeaderboard();
	}
}
