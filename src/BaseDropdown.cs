/*
 * Dropdown that plays the shared button-down sound when pressed and the button-up sound when
 * clicked, each after the base Dropdown handling has run.
 */
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseDropdown : Dropdown
{
    public override void OnPointerDown(PointerEventData data)
    {
        base.OnPointerDown(data);
        SoundManager.Instance.OnButtonDown();
    }

    public override void OnPointerClick(PointerEventData data)
    {          
        base.OnPointerClick(data);
        SoundManager.Instance.OnButtonUp();
    }

}
