using UnityEngine;

public class NoAdsButton : BaseButton {
    public NoAdsPanel NoAdsPanel;

    /// <summary>
    /// Hides itself when no-ads is already owned; otherwise it re-enables clicks.
    /// </summary>
    public void OnEnable() {
        gameObject.SetActive(!GameInfo.Instance.GetHasNoAds());
        SetInteractable(true);
    }

    public override void OnClick() {
        NoAdsPanel.Open();
    }
}
