/*
 * Draws a long shadow for one rune. Each LateUpdate hides the image when the rune's shadow length
 * is under 0.01, or the rune is inactive, empty or immovable. Otherwise it scales the length by
 * the active skin unless the shadow is infinite, fades it, and then hands off to the base update.
 */
using UnityEngine;

public class RuneLongShadow : LongShadow
{
    private Rune m_Rune;

    public void Initialize(Board board, Rune rune, RectTransform initialLayer )
    {
        m_Rune = rune;
        ParentTransform = m_Rune.transform as RectTransform;
        RoundedRect = rune.RoundedRect;

        transform.SetParent(initialLayer);
    }

    public void MoveToLayer(Transform layer)
    {
        transform.SetParent(layer, false);
        transform.SetAsFirstSibling();
        transform.localScale = Vector3.one;
    }

    public override void LateUpdate()
    {
        float shadowLength = m_Rune.GetShadowLength();
        if (shadowLength < 0.01f || !ParentTransform.gameObject.activeInHierarchy)
        {
            m_Image.enabled = false;
        }
        else
        {
            m_Image.enabled = m_Rune.GetRuneType() != RuneType.None && m_Rune.CanMoveRune();
        }

        if (!m_Image.enabled)
        {
            return;
        }

        if (!Infinite)
        {
            Length = SkinManager.Instance.GetActiveSkin().RuneShadowLength * shadowLength;
        }

        // Alpha reaches full strength at length 16, so a length of 8 gives 0.5.
        Alpha = Mathf.Clamp01(Length / 16.0f);

        base.LateUpdate();
    }
}
