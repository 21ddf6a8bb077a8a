using UnityEngine;
using Billing;

/// <summary>
/// In-app purchases. The only product is the removal of ads, set in GameInfo once the store
/// answers that it was paid for; any other answer leaves the ads on.
/// </summary>
public class IAPManager : MonoBehaviour
{
    private const string REMOVE_ADS_PRODUCT_ID = "remove_ads";

    public void BuyRemoveAds()
    {
        Store.Purchase(REMOVE_ADS_PRODUCT_ID, OnPurchaseAnswer);
    }

    private void OnPurchaseAnswer(PurchaseAnswer answer)
    {
        if (answer.IsPaid && answer.ProductId == REMOVE_ADS_PRODUCT_ID)
        {
            GameInfo.Instance.SetHasNoAds(true);
        }
    }
}
