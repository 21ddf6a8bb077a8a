/*
 * Button that closes its no-ads panel without buying, and becomes interactable each time it is
 * enabled.
 */
using UnityEngine;

public class CancelNoAdsButton : BaseButton 
{
    public NoAdsPanel NoAdsPanel;

    public void OnEnable () 
    {
        SetInteractable( true );
    }

    public override void OnClick() 
    {
        NoAdsPanel.Close();
    }
}
