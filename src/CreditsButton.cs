/*
 * Button that opens the credits panel, and becomes interactable whenever it is enabled.
 */
using UnityEngine;

public class CreditsButton : BaseButton 
{
    public CreditsPanel CreditsPanel;

    public void OnEnable()
    {
        SetInteractable( true );
    }

    public override void OnClick()
    {
        CreditsPanel.Open();
    }
}
