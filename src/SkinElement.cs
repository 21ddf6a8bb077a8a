/*
 * One row of the skin list. It shows a skin's name and a darkened preview of its colours, and
 * makes that skin active when tapped. SetupSkin gives the row its own copy of the background
 * material so per-row colours stay separate, and OnDestroy releases that copy. Each LateUpdate
 * hides the row's contents while it lies outside the canvas; otherwise it recolours the preview
 * from the skin, Darkness and the row's height on screen. A click sets the active index in
 * GameInfo and has the panel refresh every row's select animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SkinElement : MonoBehaviour, IPointerClickHandler
{
    public Text SkinName;
    public LongShadow PreviewShadow;
    public LongShadow ActiveShadow;
    public Image Background;
    public Image ActiveIcon;
    public Image PreviewShadowImage;
    public RectMask2D Mask;
    public RoundedCornersRect[] Runes;
    public RoundedCornersRect ActivePanel;
    public RoundedCornersRect[] Tile1;
    public RoundedCornersRect[] Tile2;
    public Animator Animator;
    public float Darkness = 1.0f;

    private SkinPanel m_SkinPanel;
    private int m_SkinIndex;

    /// <summary>
    /// Starts true, so the first LateUpdate of a row that begins off screen sees a change and hides
    /// its contents.
    /// </summary>
    private bool m_Visible = true;

    /// <summary>
    /// Shader property IDs are cached in Awake so the per-frame colour and vector calls skip string
    /// lookups.
    /// </summary>
    private int m_ColorTopID;
    private int m_ColorBotID;
    private int m_ScreenBoundariesID;

    private void Awake()
    {
        m_ColorTopID = Shader.PropertyToID("_ColorTop");
        m_ColorBotID = Shader.PropertyToID("_ColorBot");
        m_ScreenBoundariesID = Shader.PropertyToID("_ScreenBoundaries");
    }

    private void OnDestroy()
    {
        // The row's own material copy, made in SetupSkin.
        Destroy(Background.material);
    }

    public void SetupSkin(SkinPanel skinPanel, int skinIndex)
    {
        m_SkinPanel = skinPanel;
        Skin skin = GameInfo.Instance.Skins[skinIndex];

        m_SkinIndex = skinIndex;
        SkinName.text = skin.Name;

        Background.material = new Material(Background.material);

        UpdateActive();
    }

    public void OnPointerClick(PointerEventData data)
    {
        SoundManager.Instance.OnButtonPress();

        GameInfo.Instance.SetActiveSkinIndex(m_SkinIndex);
        m_SkinPanel.UpdateActive();
    }

    public void UpdateActive()
    {
        Animator.Play(IsActive() ? "SkinElementSelect" : "SkinElementUnselect");
    }

    private bool IsActive()
    {
        return GameInfo.Instance.GetActiveSkinIndex() == m_SkinIndex;
    }

    private void LateUpdate()
    {
        // World corners come as bottom-left, top-left, top-right, bottom-right. The row counts as
        // visible when its bottom is at or below the canvas's scaled height and its top is above
        // zero.
        Vector3[] corners = new Vector3[4];
        GetComponent<RectTransform>().GetWorldCorners(corners);

        RectTransform canvasRectTransform = CanvasManager.Instance.CanvasTransform;
        bool visible = corners[0].y <= canvasRectTransform.sizeDelta.y * canvasRectTransform.localScale.y && corners[1].y > 0.0f;

        if (visible != m_Visible)
        {
            m_Visible = visible;
            // Children, background and mask are switched only when visibility flips, not every
            // frame.
            for (int j = 0; j < transform.childCount; ++j)
            {
                transform.GetChild(j).gameObject.SetActive(m_Visible);
            }
            Background.enabled = m_Visible;
            Mask.enabled = m_Visible;
        }

        if (!m_Visible)
        {
            return;
        }

        // maxY is the row's top as a fraction of canvas height. For example, a top at 900 on an
        // 1800-high canvas at scale 1 gives 0.5 and boundaries (0, 0, 1, 0.5), a band half the
        // canvas tall ending at the row's top.
        float maxY = corners[1].y / canvasRectTransform.localScale.y / canvasRectTransform.sizeDelta.y;
        Vector4 boundaries = new Vector4(0.0f, maxY - 0.5f, 1.0f, maxY);

        Skin skin = GameInfo.Instance.Skins[m_SkinIndex];

        // Every colour is pulled toward dark grey by half of Darkness. At Darkness 1 the top
        // background is also blended 40% toward the bottom one, and the shadows are blended fully
        // into the background. At Darkness 0 the skin's colours are used unchanged.
        Color backgroundColorBot = TintColor(skin.BackgroundColorBot, Darkness * 0.5f);
        Color backgroundColorTop = Color.Lerp(TintColor(skin.BackgroundColorTop, Darkness * 0.5f), backgroundColorBot, Darkness * 0.4f);
        Color shadowColorBot = Color.Lerp(TintColor(skin.ShadowColorBot, Darkness * 0.5f), backgroundColorBot, Darkness);
        Color shadowColorTop = Color.Lerp(TintColor(skin.ShadowColorTop, Darkness * 0.5f), backgroundColorTop, Darkness);

        SkinName.color = TintColor(skin.ButtonColor, Darkness * 0.5f);
        Background.material.SetColor(m_ColorTopID, backgroundColorTop);
        Background.material.SetColor(m_ColorBotID, backgroundColorBot);
        PreviewShadow.SetScreenBoundaries(boundaries);
        PreviewShadow.SetColors(shadowColorTop, shadowColorBot);
        PreviewShadow.Infinite = true;

        // The preview shadow image is hidden only once Darkness reaches 255/256, where the shadow
        // colours nearly equal the background.
        PreviewShadowImage.enabled = Darkness < 255.0f / 256.0f;

        // The active shadow's material can be null. Its colours are set as vectors under the same
        // property IDs as the background.
        Material m = ActiveShadow.GetRenderMaterial();
        if (m != null)
        {
            m.SetVector(m_ScreenBoundariesID, boundaries);
            m.SetVector(m_ColorTopID, shadowColorTop);
            m.SetVector(m_ColorBotID, shadowColorBot);
        }
        // Caps the active shadow at 105 and never lengthens it.
        ActiveShadow.Length = Mathf.Min(ActiveShadow.Length, 105.0f);

        Color tile1Color = TintColor(skin.TileColor1, Darkness * 0.5f);
        for (int j = 0; j < Tile1.Length; ++j)
        {
            Tile1[j].color = tile1Color;
        }

        Color tile2Color = TintColor(skin.TileColor2, Darkness * 0.5f);
        for (int j = 0; j < Tile2.Length; ++j)
        {
            Tile2[j].color = tile2Color;
        }

        for (int j = 0; j < Runes.Length; ++j)
        {
            // Index j takes the colour of rune type j + 1, so type 0 is skipped.
            Runes[j].color = TintColor(skin.GetColor((RuneType)(1 + j)), Darkness * 0.5f);
        }

        // The active marker and its icon use the skin's button colours without tinting, so
        // Darkness never dims them.
        ActivePanel.color = skin.ButtonColor;
        ActiveIcon.color = skin.ButtonContentColor;
    }

    private Color TintColor(Color color, float intensity)
    {
        // Blends toward (0.1, 0.1, 0.1) and keeps alpha. At intensity 0.5 a red channel of 1.0
        // becomes 0.55.
        return Color.Lerp(color, new Color(0.1f, 0.1f, 0.1f, color.a), intensity);
    }
}
