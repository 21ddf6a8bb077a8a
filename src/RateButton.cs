/*
 * A click opens the store page for this app's bundle identifier, then closes the rate panel.
 */
using UnityEngine;

public class RateButton : BaseButton
{
    public RatePanel RatePanel;

    public void OnEnable()
    {
        SetInteractable(true);
    }

    public override void OnClick()
    {
        Application.OpenURL("market://details?id=" + Application.bundleIdentifier);
        RatePanel.Close();
    }
}
