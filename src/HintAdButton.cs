/*
 * Plays a rewarded video ad on click and grants a hint through the linked HintButton only when the
 * ad result is Finished. Update polls ad readiness each frame to enable or disable the button.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class HintAdButton : HintBaseButton
{
	private const string ZONE_ID = "rewardedVideo";

	public HintButton HintButton;

	public override void OnClick()
	{
		if (Advertisement.IsReady(ZONE_ID))
		{
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show(ZONE_ID, options);
		}
	}

	private void HandleShowResult(ShowResult result)
	{
		if (result == ShowResult.Finished)
		{
			HintButton.OnUseHint();
		}
	}

	private void Update()
	{
		SetButtonEnabled(Advertisement.IsReady(ZONE_ID));
	}
}
