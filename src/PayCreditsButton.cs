/*
 * Shows the credit price of the next skin to unlock and pays it on click.
 */
using UnityEngine;
using UnityEngine.UI;

public class PayCreditsButton : BaseButton {
    public Text CreditsText;
    public SkinUnlockPanel SkinUnlockPanel;

    public void OnEnable() {
        Skin skin = GameInfo.Instance.Skins[GameInfo.Instance.GetNextSkinIndexToUnlock()];
        CreditsText.text = skin.CreditsCost.ToString() + "¢";
        SetInteractable(true);
    }

    public override void OnClick() {
        SkinUnlockPanel.OnPay();
        // Disabled after paying so it can't pay twice until the next enable.
        SetInteractable(false);
        SoundManager.Instance.OnPayCredits();
    }
}
