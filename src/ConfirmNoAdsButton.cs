/*
 * Button that starts the remove-ads purchase and then closes the no-ads panel.
 */
using UnityEngine;

public class ConfirmNoAdsButton : BaseButton 
{
    public IAPManager IAPManager;
    public NoAdsPanel NoAdsPanel;

    public void OnEnable () 
    {
        SetInteractable( true );
    }

    public override void OnClick() 
    {
        IAPManager.BuyRemoveAds();
        NoAdsPanel.Close();
    }
}
