using UnityEngine;

public partial class BubbleManager
{
    /// <summary>
    /// The bottom-left and top-right corners of parentTransform's rect, in the space the bubbles
    /// are placed in: this object's rect measured from its bottom-left corner, as bubbles are
    /// anchored there (a bubble starts just below y 0 and is recycled above the canvas height).
    /// </summary>
    void GetMinMaxCorners(RectTransform parentTransform, out Vector2 minCorner, out Vector2 maxCorner)
    {
        parentTransform.GetWorldCorners(m_WorldCorners);
        RectTransform bubblesTransform = (RectTransform)transform;
        Vector2 origin = bubblesTransform.rect.min;
        minCorner = (Vector2)bubblesTransform.InverseTransformPoint(m_WorldCorners[0]) - origin;
        maxCorner = (Vector2)bubblesTransform.InverseTransformPoint(m_WorldCorners[2]) - origin;
    }
}
