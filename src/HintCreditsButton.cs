using UnityEngine;
using UnityEngine.UI;

public class HintCreditsButton : HintBaseButton
{
	public HintButton HintButton;

	public void OnEnable()
	{
		// A hint costs 20 credits.
		SetButtonEnabled(GameInfo.Instance.GetNumCredits() >= 20);
	}

	public override void OnClick()
	{
		// The sound plays even when the balance is too low.
		SoundManager.Instance.OnPayCredits();

		// Rechecked because the balance may have changed since OnEnable.
		if (GameInfo.Instance.GetNumCredits() >= 20)
		{
			GameInfo.Instance.GiveCredits(-20);

			HintButton.OnUseHint();
		}
	}
}
