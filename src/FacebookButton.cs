using UnityEngine;

/// <summary>
/// Button for sharing the game on Facebook.
/// </summary>
public class FacebookButton : ShareButton
{
	public override void OnClick()
	{
        // "facebook.katana" targets the Facebook Android app for the share intent.
        AndroidSocialGate.StartShareIntent("Share", GetPostString("%ShareFacebookMessage")+" puzzlegame.example", GetScreenshot(), "facebook.katana");
	}
}
