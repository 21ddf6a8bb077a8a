/*
 * Buys a hint for HINT_COST credits. The button is enabled on activation only if the balance
 * covers the cost, and the balance is checked again on click before deducting.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintCreditsButton : HintBaseButton
{
	public HintButton HintButton;

	public void OnEnable()
	{
		SetButtonEnabled(GameInfo.Instance.GetNumCredits() >= EndGamePanel.HINT_COST);
	}

	public override void OnClick()
	{
		// The pay sound plays even when the balance is too low and nothing is bought.
		SoundManager.Instance.OnPayCredits();

		if (GameInfo.Instance.GetNumCredits() >= EndGamePanel.HINT_COST)
		{
			GameInfo.Instance.GiveCredits(-EndGamePanel.HINT_COST);

			HintButton.OnUseHint();
		}
	}
}
