/*
 * Extends the base enable/disable: a disabled hint button hides its long shadow and drops its
 * graphic to 0.3 alpha, and enabling restores full alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class HintBaseButton : BaseButton
{
	public Graphic Graphic;
	public LongShadow LongShadow;

	public override void SetButtonEnabled(bool enabled)
	{
		base.SetButtonEnabled(enabled);

		LongShadow.gameObject.SetActive(enabled);

		Graphic.color = ColorHelper.SetAlpha(Graphic.color, enabled ? 1f : 0.3f);
	}
}
