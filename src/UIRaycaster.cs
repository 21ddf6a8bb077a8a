/*
 * Draws an empty mesh, so it takes part in UI raycasts while rendering nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UIRaycaster : Graphic
{
	protected override void OnPopulateMesh(VertexHelper toFill)
	{
		toFill.Clear();
	}
}
