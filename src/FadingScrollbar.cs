/*
 * Fades a scrollbar handle toward its starting alpha while the nested scroll rect is dragged or
 * still moving, and toward zero otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A scrollbar that fades when the owning scrollrect has no velocity.
/// </summary>
public class FadingScrollbar : MonoBehaviour
{
    public NestedScrollRect NestedScrollRect;
    public Image Handle;
    private float m_BaseAlpha;


    private void Awake()
    {
        // The handle's authored alpha becomes the fully visible level.
        m_BaseAlpha = Handle.color.a;
    }

    private void Update()
    {
        bool scrolling           = NestedScrollRect.IsScrolling() || NestedScrollRect.velocity.sqrMagnitude > 0.01f;
        float targetAlpha        = scrolling ? m_BaseAlpha : 0.0f;
        // Lerping from the target back toward the current alpha by a frame-independent factor
        // eases the fade instead of snapping.
        float newAlpha           = Mathf.Lerp(targetAlpha, Handle.color.a, TimeHelper.FrameIndependentMulFactor(0.85f));
        Handle.color             = Handle.color.SetAlpha(newAlpha);
    }
}
