using UnityEngine;

public class MenuIcon : MonoBehaviour {
    public Transform BackgroundTransform;

    public SkinColor IngameColor;
    public SkinColor MenuColor;

    public RoundedCornersRect[] Rects;

    public float AnimationTime;

    Animator m_Animator;

    protected void Awake() {
        m_Animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Resets the anchored position before reparenting, which keeps the world position. Sibling
    /// index 1 places it second under the menu transform.
    /// </summary>
    public void TransformToCloseButton(Transform newParent) {
        ((RectTransform)transform).anchoredPosition = default(Vector2);
        transform.SetParent(newParent, true);
        transform.SetSiblingIndex(1);
        m_Animator.Play("IngameToMenu");
    }

    public void TransformToMenuButton() {
        m_Animator.Play("MenuToIngame");
    }

    public void OnMenuClosed() {
        // Returns the icon under the background at its origin and unit scale, so IsIngame becomes
        // true again.
        transform.SetParent(BackgroundTransform, true);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
    }

    bool IsIngame() {
        return transform.parent == BackgroundTransform;
    }

    protected void LateUpdate() {
        var skin = SkinManager.Instance.GetActiveSkin();
        var ingameColor = skin.GetColor(IngameColor);
        var menuColor = skin.GetColor(MenuColor);
        // AnimationTime blends the skin colors: 0 gives the in-game color and 1 the menu color.
        // Lerp clamps values outside that range.
        var color = Color.Lerp(ingameColor, menuColor, AnimationTime);

        for (int i = 0; i < Rects.Length; ++i) {
            Rects[i].color = color;
        }

        if (!IsIngame()) {
            // While parented to the menu, the icon copies the scale of the background's parent.
            transform.localScale = BackgroundTransform.parent.localScale;
        }
    }
}
