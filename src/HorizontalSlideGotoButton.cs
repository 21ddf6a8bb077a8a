using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Button that moves to a certain page when pressed.
/// </summary>
public class HorizontalSlideGotoButton : MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
	public HorizontalSlidePanel Panel;
	public int PageIndex;

	public void OnPointerDown(PointerEventData data)
	{
        SoundManager.Instance.OnButtonDown();
    }

	public void OnPointerClick(PointerEventData data)
	{
        SoundManager.Instance.OnButtonUp();
        // The panel then slides to the page in its own Update.
        Panel.SetCurrentPanel(PageIndex);
	}
}
