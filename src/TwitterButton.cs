/*
 * Opens an Android share intent with the localized message, a link, and a screenshot of the share
 * panel.
 */
using UnityEngine;

public class TwitterButton : ShareButton
{
	public override void OnClick()
	{
		AndroidSocialGate.StartShareIntent("Share", GetPostString("%ShareTwitterMessage") + " sharelink.example", GetScreenshot(), "twi");
	}
}
