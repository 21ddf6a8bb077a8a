/*
 * Draws a bar between two neighbouring tiles. The bar grows to full length when both tiles' runes
 * on the link's axis share a non-None type and neither is hovered, and it shrinks to nothing
 * otherwise. Initialize must run first, because it picks the rune layer, places the bar at the
 * tiles' midpoint and parents it to the board. After that, Update eases the bar's size each frame,
 * and UpdateVisual sets it at once.
 */
using UnityEngine;

public class Connector : MonoBehaviour
{
    public RoundedCornersRect RoundedRect;
		
    Tile				m_Tile1;
    Tile				m_Tile2;
    Rune				m_Rune1;
    Rune				m_Rune2;
    Vector2				m_BasePosition;

    public void Initialize(Board board, Tile tile1, Tile tile2)
    {
        m_Tile1 = tile1;
        m_Tile2 = tile2;
        // Tiles that share an X are linked vertically, so the vertical rune layer (index 1) is
        // used; otherwise layer 0 is used.
        bool isVertical = (m_Tile1.GetX() == m_Tile2.GetX());
        m_Rune1 = m_Tile1.GetVisualRune(isVertical ? 1 : 0);
        m_Rune2 = m_Tile2.GetVisualRune(isVertical ? 1 : 0);

        Vector2 p1 = UIUtils.TileSpace2BoardSpace(m_Tile1);
        Vector2 p2 = UIUtils.TileSpace2BoardSpace(m_Tile2);
        m_BasePosition = (p1 + p2) * 0.5f;

        RectTransform recttr = (RectTransform)transform;
        recttr.SetParent(board.ConnectorsLayer, false);
        recttr.anchoredPosition = m_BasePosition;
        recttr.localScale = Vector3.one;
        recttr.sizeDelta = Vector2.zero;
    }

    public void UpdateVisual()
    {
        float s = GetTargetScale();
        RectTransform recttr = (RectTransform)transform;
        recttr.sizeDelta = GetTargetScale(s) * 33.0f;
        recttr.anchoredPosition = m_BasePosition;
    }

    public void Update()
    {
        float scale = GetTargetScale();
        RectTransform recttr = (RectTransform)transform;
        // Blends from the target size toward the current size by a frame-rate-adjusted factor
        // built from 0.7, so the bar eases toward its target instead of jumping.
        recttr.sizeDelta = Vector2.Lerp(GetTargetScale(scale) * 33.0f, recttr.sizeDelta, TimeHelper.FrameIndependentMulFactor(0.7f));
        Vector2 pos = m_BasePosition; 
        float barLength = (m_Rune1.GetDimension() == 0)	? recttr.sizeDelta.x : recttr.sizeDelta.y;
        // The offset is half the missing length: a full bar of 33 gives 0 and an empty bar gives
        // 16.5, so a shrinking bar stays against one tile's side. The side flips when the second
        // rune is hovered or has no type.
        Vector2 posOffset = (m_Rune1.GetDimension() == 0) ? new Vector2((33 - barLength) * 0.5f, 0) : new Vector2(0, (33 - barLength) * 0.5f);
        if (m_Rune2.IsHovering() || m_Rune2.GetRuneType() == RuneType.None)
        { pos -= posOffset; }
        else
        { pos += posOffset; }
        recttr.anchoredPosition = pos;
			
        // An empty bar is fully rounded (1), and a full bar of 33 reaches 0.3.
        RoundedRect.SetGlobalRoundedness(Mathf.Lerp(1.0f, 0.3f, barLength / 33.0f));
    }
		
    float		GetTargetScale()
    {
        // When the link is active, this also sets the rect's rune type as a side effect.
        RuneType	runeType = m_Rune1.GetRuneType();
        float		scale = 0;
        if (runeType != RuneType.None && runeType == m_Rune2.GetRuneType() && !m_Rune1.IsHovering() && !m_Rune2.IsHovering())
        {
            RoundedRect.SetRuneType(runeType);
            scale = 1.0f;
        }
        return (scale);
    }
		
    /// <summary>
    /// Only the axis given by the first rune's dimension is scaled and the other stays at 1; the
    /// Vector3 is narrowed to a Vector2.
    /// </summary>
    Vector2		GetTargetScale(float scale)
    {
        if (m_Rune1.GetDimension() == 0)
        {
            return (new Vector3(scale, 1f, 1f));
        }
        else
        {
            return (new Vector3(1f, scale, 1f));
        }
    }
		
}
