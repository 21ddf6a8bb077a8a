/*
 * Closes the linked hint panel whenever this element receives a pointer click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HintCloseButton : MonoBehaviour, IPointerClickHandler
{
	public HintPanel HintPanel;

	public void OnPointerClick(PointerEventData data)
	{
		HintPanel.Close();
	}
}
