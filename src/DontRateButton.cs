/*
 * Button that closes the rate panel, and becomes interactable whenever it is enabled.
 */
using UnityEngine;

public class DontRateButton : BaseButton 
{
    public RatePanel RatePanel;

    public void OnEnable () 
    {
        SetInteractable( true );
    }

    public override void OnClick() 
    {
        RatePanel.Close();
    }
}
