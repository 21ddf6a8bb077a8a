/*
 * Menu button that opens the achievements view, shown only while the social manager reports an
 * authenticated player.
 */
using UnityEngine;

public class AchievementsButton : BaseButton 
{
    public void OnMenuOpen()
    {
        this.gameObject.SetActive( GameInfo.Instance.GetSocialManager().IsAuthenticated() );
        SetInteractable( true );
    }

    public override void OnClick()
    {
        GameInfo.Instance.GetSocialManager().OnShowAchievements();
    }
}
