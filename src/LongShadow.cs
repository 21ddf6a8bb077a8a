/*
 * Places and sizes this UI Image as a diagonal shadow cast from ParentTransform, and passes the
 * shadow's shape to a material. Each LateUpdate computes the parent's four rotated corners, picks
 * the two furthest apart along the (1,1) diagonal, positions and sizes this rect, and packs
 * normalized edge points and line coefficients into four vector parameters. GetModifiedMaterial
 * makes a per-instance copy of the graphic's base material. That copy receives the parameters,
 * colors and screen boundaries; the setters only write to it once it exists. When the packed edge
 * values differ from the last baked ones, CameraManager is asked to schedule UpdateTexture, which
 * bakes a 64-texel alpha profile bound to the material as _ShadowTexture.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class LongShadow : MonoBehaviour, IMaterialModifier, ISkinnedElement {
    /// <summary>
    /// Scratch array shared by all instances, filled and read within a single LateUpdate. Index 0
    /// is the (+1,+1) corner, 1 is (-1,+1), 2 is (+1,-1) and 3 is (-1,-1).
    /// </summary>
    private static Vector2[] s_Corners = new Vector2[4];

    /// <summary>
    /// Width of the one-pixel-high profile texture. UpdateTexture samples t = i / 63, so the first
    /// and last texels land exactly on 0 and 1.
    /// </summary>
    private const int SHADOW_TEXTURE_RESOLUTION = 64;


    public RectTransform ParentTransform;
    /// <summary>
    /// When set, this overrides both offsets and Roundedness every frame, and its enabled flag also
    /// decides whether the shadow shows.
    /// </summary>
    public RoundedCornersRect RoundedRect;
    public float BottomLeftOffset;
    public float TopRightOffset;
    public float Roundedness;

    /// <summary>
    /// OnSkinChanged overwrites this and Length unless ShadowType is Other.
    /// </summary>
    public bool Infinite;
    public ShadowType ShadowType;

    /// <summary>
    /// When true, the size is read from the sizeDelta of ParentTransform's parent, which must then
    /// be a RectTransform.
    /// </summary>
    public bool UseParentSize;

    public Material DefaultMaterial;
    public Material InfiniteMaterial;
    protected Image m_Image;

    public float Length = 50f;
    public float Alpha = 1f;
    /// <summary>
    /// Owned copy made in GetModifiedMaterial; it is destroyed when replaced or on disable.
    /// </summary>
    Material m_RenderMaterial;

    int[] m_ShaderParametersID = new int[4];
    int m_UseCutStartParameterID;
    /// <summary>
    /// Packing: [0] holds p0 and the middle edge point, [1] holds p2, [2] holds roundedness, the
    /// infinite flag, the inverse roundedness and 1/(1-p1p2.x), and [3] holds the coefficients of
    /// the two edge lines.
    /// </summary>
    Vector4[] m_ShaderParameters = new Vector4[4];
    bool m_UseCutStart;

    int m_ScreenBoundariesID;
    Vector4 m_ScreenBoundaries;
    int m_ColorTopID;
    Color m_ColorTop;
    int m_ColorBotID;
    Color m_ColorBot;

    /// <summary>
    /// The fields from here to the color array snapshot the parameters used for the last bake;
    /// IsTextureDirty compares against them.
    /// </summary>
    Texture2D m_ShadowTexture;
    Vector2 m_CachedP2;
    float m_CachedRoundedness;
    float m_CachedInvRoundedness;
    Vector2 m_CachedP1P2;
    Vector2 m_CachedP2P3;
    Color[] m_ShadowTextureColors;

    protected void Awake() {
        // Requires an Image on the same GameObject; LateUpdate and OnSkinChanged use it without a
        // null check.
        m_Image = GetComponent<Image>();

        for (int i = 0; i < 4; i++) {
            m_ShaderParametersID[i] = Shader.PropertyToID("_Parameters" + (i + 1));
        }

        m_UseCutStartParameterID = Shader.PropertyToID("_UseCutStart");

        m_ScreenBoundariesID = Shader.PropertyToID("_ScreenBoundaries");
        // Full 0..1 range until SetScreenBoundaries replaces it.
        m_ScreenBoundaries = new Vector4(0f, 0f, 1f, 1f);

        m_ColorTopID = Shader.PropertyToID("_ColorTop");
        m_ColorBotID = Shader.PropertyToID("_ColorBot");

        // 64x1 Alpha8 texture with no mipmaps and linear data. Clamp mode keeps the two ends from
        // blending into each other when sampled.
        m_ShadowTexture = new Texture2D(SHADOW_TEXTURE_RESOLUTION, 1, TextureFormat.Alpha8, false, true);
        m_ShadowTexture.wrapMode = TextureWrapMode.Clamp;
        m_ShadowTextureColors = new Color[SHADOW_TEXTURE_RESOLUTION];

        SkinManager sm = SkinManager.Instance;

        // Registration is skipped when no SkinManager exists; OnDestroy unregisters the same way.
        if (sm != null) {
            sm.Register(this);
        }
    }

    protected void OnDisable() {
        // GetModifiedMaterial builds a new copy later, reapplying the colors, boundaries and
        // parameters that were stored while the material was missing.
        if (m_RenderMaterial) {
            DestroyImmediate(m_RenderMaterial);
        }

        m_RenderMaterial = null;
    }

    protected void OnDestroy() {
        DestroyImmediate(m_ShadowTexture);

        SkinManager sm = SkinManager.Instance;

        if (sm != null) {
            sm.Unregister(this);
        }
    }

    public void SetScreenBoundaries(Vector4 boundaries) {
        // Stored as well as applied, so the value survives the material being recreated.
        m_ScreenBoundaries = boundaries;

        if (m_RenderMaterial) {
            m_RenderMaterial.SetVector(m_ScreenBoundariesID, m_ScreenBoundaries);
        }
    }

    public void SetColors(Color top, Color bot) {
        m_ColorTop = top;
        m_ColorBot = bot;

        if (m_RenderMaterial) {
            m_RenderMaterial.SetColor(m_ColorTopID, m_ColorTop);
            m_RenderMaterial.SetColor(m_ColorBotID, m_ColorBot);
        }
    }

    public void OnSkinChanged(Skin skin) {
        SetColors(skin.ShadowColorTop, skin.ShadowColorBot);

        // RuneTile shadows are never infinite. An infinite shadow gets a fixed length of 900. A
        // finite RuneTile has no case in the switch, so it keeps its current Length.
        if (ShadowType != ShadowType.Other) {
            Infinite = ShadowType != ShadowType.RuneTile && skin.InfiniteShadows;

            if (!Infinite) {
                switch (ShadowType) {
                    case ShadowType.Rune:
                        Length = skin.RuneShadowLength;
                        break;
                    case ShadowType.Tile:
                        Length = skin.TileShadowLength;
                        break;
                    case ShadowType.Button:
                        Length = skin.ButtonShadowLength;
                        break;
                }
            } else {
                Length = 900f;
            }
        }

        // The Image material is swapped only when both materials are assigned; otherwise it is
        // left as it is.
        if (DefaultMaterial != null && InfiniteMaterial != null) {
            m_Image.material = Infinite ? InfiniteMaterial : DefaultMaterial;
        }
    }

    /// <summary>
    /// With RoundedRect, the offset is bottom-left roundedness × aspect ratio × 0.415 × scale,
    /// where callers pass the parent width. For example, 0.2 × 1 × 0.415 × 100 gives 8.3. Without
    /// RoundedRect, the serialized value is returned and scale is ignored.
    /// </summary>
    float GetBottomLeftOffset(float scale) {
        if (RoundedRect != null) {
            return RoundedRect.GetBottomLeftRoundedness() * RoundedRect.GetAspectRatio() * 0.415f * scale;
        }

        return BottomLeftOffset;
    }

    float GetTopRightOffset(float scale) {
        if (RoundedRect != null) {
            return RoundedRect.GetTopRightRoundedness() * RoundedRect.GetAspectRatio() * 0.415f * scale;
        }

        return TopRightOffset;
    }

    public virtual void LateUpdate() {
        // When hidden, the method returns early, so the parameters and texture keep their last
        // values.
        bool active = ParentTransform.gameObject.activeInHierarchy;

        if (RoundedRect != null) {
            active = active && RoundedRect.enabled;
        }

        m_Image.enabled = active;

        if (!active) {
            return;
        }

        RectTransform rt = (RectTransform) transform;
        // Ratio of ParentTransform's world scale to this object's parent's world scale, so the
        // shadow scales with a parent that sits elsewhere in the hierarchy. For example, 2 / 1
        // gives 2.
        Vector3 scale = new Vector3(ParentTransform.lossyScale.x / transform.parent.lossyScale.x, ParentTransform.lossyScale.y / transform.parent.lossyScale.y, 1f);
        Vector2 parentSize = GetSize();

        if (RoundedRect != null) {
            Roundedness = RoundedRect.GetBottomRightRoundedness() * RoundedRect.GetAspectRatio() * 0.35f;
        }

        float bottomLeftOffset = GetBottomLeftOffset(parentSize.x);
        float topRightOffset = GetTopRightOffset(parentSize.x);

        // Corner offsets from the parent's center along its rotated axes. Rotation is applied but
        // scale is not.
        s_Corners[0] = GetCornerPosition(parentSize, new Vector2(+1, +1), bottomLeftOffset);
        s_Corners[1] = GetCornerPosition(parentSize, new Vector2(-1, +1), 0);
        s_Corners[2] = GetCornerPosition(parentSize, new Vector2(+1, -1), 0);
        s_Corners[3] = GetCornerPosition(parentSize, new Vector2(-1, -1), topRightOffset);

        // Fade factor: the shorter side divided by 4, clamped to 0..1, times Alpha. A 100x2 rect
        // gives 0.5 × Alpha, so anything under 4 units across fades.
        float c = Mathf.Clamp01(Mathf.Min(parentSize.x, parentSize.y) / 4f) * Alpha;

        // For a faded infinite shadow, both offsets grow to at least (1-c) × the diagonal. For
        // example, a 3x4 rect with Alpha 1 has c = 0.75 and a diagonal of 5, so the offsets become
        // at least 1.25.
        if (c < 1f && Infinite) {
            float sqrDiagonalLength = parentSize.x * parentSize.x + parentSize.y * parentSize.y;
            float contractDistance = sqrDiagonalLength > 0f ? (1f - c) * Mathf.Sqrt(sqrDiagonalLength) : 0f;
            topRightOffset = Mathf.Max(topRightOffset, contractDistance);
            bottomLeftOffset = Mathf.Max(bottomLeftOffset, contractDistance);
        }

        // The extremes are the corners with the smallest and largest x+y, that is, along the (1,1)
        // direction. On a tie, the earlier index wins.
        Vector2 bottomLeftCorner = s_Corners[0];
        Vector2 topRightCorner = s_Corners[0];

        for (int i = 1; i < s_Corners.Length; ++i) {
            if (s_Corners[i].x + s_Corners[i].y < bottomLeftCorner.x + bottomLeftCorner.y) {
                bottomLeftCorner = s_Corners[i];
            }

            if (s_Corners[i].x + s_Corners[i].y > topRightCorner.x + topRightCorner.y) {
                topRightCorner = s_Corners[i];
            }
        }

        // Compares the two extremes' positions along the (-1,1) direction. The result decides
        // which end of the shadow is cut and which size compensation applies.
        bool cutStart = -bottomLeftCorner.x + bottomLeftCorner.y < -topRightCorner.x + topRightCorner.y;

        Vector2 cs = (Vector2)CanvasManager.Instance.CanvasTransform.localScale;

        // Starts from the negated top-right extreme in world units. It is then corrected for a
        // pivot away from center, because the corners are measured from the center, and for
        // RoundedRect's own anchored offset when that rect is a separate transform.
        Vector2 anchoredPosition = new Vector2(
            -topRightCorner.x * ParentTransform.lossyScale.x,
            -topRightCorner.y * ParentTransform.lossyScale.y
        );

        anchoredPosition -= new Vector2(
            parentSize.x * cs.x * (ParentTransform.pivot.x - 0.5f),
            parentSize.y * cs.y * (ParentTransform.pivot.y - 0.5f)
        );

        if (RoundedRect != null && RoundedRect.transform != ParentTransform) {
            anchoredPosition += RoundedRect.rectTransform.anchoredPosition * cs.x;
        }

        // Moves the shadow up the 45° diagonal by the bottom-left offset. The unit vector is about
        // (0.707, 0.707).
        Vector2 p3tp2 = Vector2.one.normalized;
        p3tp2 *= bottomLeftOffset * ParentTransform.lossyScale.x;

        rt.position = ParentTransform.position + new Vector3(anchoredPosition.x, anchoredPosition.y) + new Vector3(p3tp2.x, p3tp2.y);
        rt.localScale = scale;

        float diagonalLength = (topRightCorner - bottomLeftCorner).magnitude;
        // The angle is measured between (1,1) and the top-right extreme's direction from the
        // center. Its cosine and sine split the diagonal into along-axis and cross-axis parts. For
        // an unrotated 100x100 parent, the angle is 0 and the diagonal is about 141.4, so sd.y is
        // about 141.4 and sinCutDistance is 0.
        float diagonalViewAngle = Vector2.Angle(new Vector2(1f, 1f), topRightCorner.normalized);
        float sinCutDistance = Mathf.Sin(Mathf.Deg2Rad * diagonalViewAngle) * diagonalLength;
        Vector2 sizeCompensation;

        if (cutStart) {
            // Adds the side's projection on the 45° axis, with scale clamped to 0.001 to avoid
            // dividing by zero. In the 100x100 case at scale 1 with no cut start, this gives cos
            // 45° × 100 ≈ 70.7, so width = Length + 70.7.
            sizeCompensation = Mathf.Cos(((45f - ParentTransform.eulerAngles.z)) * Mathf.Deg2Rad) * parentSize.y / Mathf.Max(scale.y, 0.001f) * new Vector2(1f, 1f);
        } else {
            sizeCompensation = Mathf.Cos(((45f + ParentTransform.eulerAngles.z)) * Mathf.Deg2Rad) * parentSize.x / Mathf.Max(scale.x, 0.001f) * new Vector2(1f, 1f);
        }

        float width = Length + sizeCompensation.x;

        if (Infinite) {
            width /= Mathf.Max(scale.y, 0.001f);
        }

        Vector2 sd = new Vector2(width, Mathf.Cos(Mathf.Deg2Rad * diagonalViewAngle) * diagonalLength);
        // Both offsets shorten the shadow along the diagonal, at its two ends.
        sd.y -= topRightOffset + bottomLeftOffset;
        rt.sizeDelta = sd;

        if (cutStart) {
            rt.anchoredPosition += new Vector2(-1, 1).normalized * sinCutDistance * scale.x;
        }

        // From here on, the points are normalized to the rect. x is divided by the width and y by
        // the diagonal height, so the shader works in 0..1 space.
        float displacement = sinCutDistance / rt.sizeDelta.x;
        float yDisplacement = Mathf.Sin(((45f + ParentTransform.eulerAngles.z)) * Mathf.Deg2Rad) * parentSize.x / sd.y;
        Vector2 p0 = new Vector2(cutStart ? displacement : 0f, 0f);
        Vector2 p1 = new Vector2(sizeCompensation.x * scale.x / sd.x, yDisplacement);
        Vector2 p2 = new Vector2(cutStart ? 0 : displacement, 1f);
        // The t-suffixed points and the middle point are shifted by the offsets before they are
        // turned into line coefficients for the two edge segments.
        Vector2 p1t = p0 + new Vector2(bottomLeftOffset / sd.x, 0f);
        Vector2 p1p2 = p1 - new Vector2(0, bottomLeftOffset / sd.y);
        Vector2 p2t = p2 + new Vector2(topRightOffset / sd.x, 0f);
        Vector2 p1tp2 = ComputeCoefficients(p1t, p1p2);
        Vector2 p2p3 = ComputeCoefficients(p1p2, p2t);

        m_ShaderParameters[0] = new Vector4(p0.x, p0.y, p1p2.x, p1p2.y);
        m_ShaderParameters[1] = new Vector4(p2.x, p2.y, 0, 0);
        m_ShaderParameters[2] = new Vector4(Roundedness, Infinite ? 1f : 0f, 1f / Mathf.Max(Roundedness, 0.001f), 1f / (1f - p1p2.x));
        m_ShaderParameters[3] = new Vector4(p1tp2.x, p1tp2.y, p2p3.x, p2p3.y);

        // Eulerangles.z lies in 0..360. The flag is set when the parent is rotated more than 1°
        // either way, or when its sides differ by more than 0.5.
        m_UseCutStart = Mathf.Abs(ParentTransform.eulerAngles.z) > 1 && Mathf.Abs(ParentTransform.eulerAngles.z) < 359;
        m_UseCutStart |= Mathf.Abs(ParentTransform.sizeDelta.x - ParentTransform.sizeDelta.y) > 0.5f;

        UpdateShaderParameters();

        // Only a real change triggers a rebake. The bake itself runs later, through CameraManager.
        if (IsTextureDirty()) {
            CameraManager.Instance.ScheduleTextureUpdate(this);
        }

        // Infinite shadows switch hard between invisible and opaque at c = 0.15. Finite ones fade
        // smoothly, scaled by the active skin's top alpha. For example, c = 0.5 and skin alpha 0.8
        // give 0.4.
        if (Infinite) {
            m_Image.color = ColorHelper.SetAlpha(m_Image.color, c < 0.15f ? 0f : 1f);
        } else {
            c *= SkinManager.Instance.GetActiveSkin().ShadowColorTop.a;
            m_Image.color = ColorHelper.SetAlpha(m_Image.color, c);
        }
    }

    /// <summary>
    /// Uses exact float comparison, so any change at all in the packed values counts as dirty.
    /// </summary>
    public bool IsTextureDirty() {
        Vector2 p2 = new Vector2(m_ShaderParameters[0].z, m_ShaderParameters[0].w);
        float roundedness = m_ShaderParameters[2].x;
        float invRoundedness = m_ShaderParameters[2].z;
        Vector2 p1p2 = new Vector2(m_ShaderParameters[3].x, m_ShaderParameters[3].y);
        Vector2 p2p3 = new Vector2(m_ShaderParameters[3].z, m_ShaderParameters[3].w);

        return
            p2 != m_CachedP2 ||
            roundedness != m_CachedRoundedness ||
            invRoundedness != m_CachedInvRoundedness ||
            p1p2 != m_CachedP1P2 ||
            p2p3 != m_CachedP2P3;
    }

    public void UpdateTexture() {
        // The cache is updated first, so IsTextureDirty returns false until the parameters change
        // again.
        m_CachedP2 = new Vector2(m_ShaderParameters[0].z, m_ShaderParameters[0].w);
        m_CachedRoundedness = m_ShaderParameters[2].x;
        m_CachedInvRoundedness = m_ShaderParameters[2].z;
        m_CachedP1P2 = new Vector2(m_ShaderParameters[3].x, m_ShaderParameters[3].y);
        m_CachedP2P3 = new Vector2(m_ShaderParameters[3].z, m_ShaderParameters[3].w);

        for (int i = 0; i < SHADOW_TEXTURE_RESOLUTION; ++i) {
            float t = i / (SHADOW_TEXTURE_RESOLUTION - 1f);
            m_ShadowTextureColors[i].a = SpaceInShadow(m_CachedP1P2, m_CachedP2P3, m_CachedP2, m_CachedRoundedness, m_CachedInvRoundedness, t);
        }

        m_ShadowTexture.SetPixels(m_ShadowTextureColors);
        // Uploads the pixels without generating mipmaps.
        m_ShadowTexture.Apply(false);
    }

    /// <summary>
    /// Distances below maxDistance - radius pass through unchanged. Inside the last radius, an
    /// eased amount is subtracted. At the start of that band, d = 1, r = 3π/2 and f = 0, so the
    /// curve is continuous. At distance = maxDistance, d = 0, r = 2π and f = 0.5, so the result is
    /// maxDistance - radius/2.
    /// </summary>
    float RoundedCorner(float distance, float maxDistance, float radius, float invRadius) {
        if (distance < maxDistance - radius) {
            return distance;
        }

        float d = (maxDistance - distance) * invRadius;
        float r = (1f - d) * 3.1415925f * 0.5f + Mathf.PI * 1.5f;
        float f = Mathf.Sin(r) * 0.5f + 0.5f;
        return distance - f * radius;
    }

    /// <summary>
    /// Solves x = a·y - b for the line coefficients made by ComputeCoefficients.
    /// </summary>
    float LineLineIntersection(Vector2 coefficients, float y) {
        return coefficients.x * y - coefficients.y;
    }

    float SpaceInShadow(
        Vector2 p1p2,
        Vector2 p2p3,
        Vector2 p2,
        float roundedness,
        float invRoundedness,
        float y
    ) {
        // Rows above p2's y use the second segment, and the rest use the first.
        float x = LineLineIntersection(y > p2.y ? p2p3 : p1p2, y);
        return RoundedCorner(x, p2.x, roundedness, invRoundedness);
    }

    /// <summary>
    /// Does nothing until a material copy exists; the stored values are pushed when
    /// GetModifiedMaterial creates it.
    /// </summary>
    void UpdateShaderParameters() {
        if (m_RenderMaterial) {
            for (int i = 0; i < 4; ++i) {
                m_RenderMaterial.SetVector(m_ShaderParametersID[i], m_ShaderParameters[i]);
            }

            m_RenderMaterial.SetInt(m_UseCutStartParameterID, m_UseCutStart ? 1 : 0);

            m_RenderMaterial.SetTexture("_ShadowTexture", m_ShadowTexture);

        }
    }

    /// <summary>
    /// Called with the graphic's base material. The previous copy is destroyed first, so each
    /// component owns at most one.
    /// </summary>
    public Material GetModifiedMaterial(Material baseMaterial) {
        if (m_RenderMaterial) {
            DestroyImmediate(m_RenderMaterial);
        }

        m_RenderMaterial = new Material(baseMaterial);
        m_RenderMaterial.SetColor(m_ColorTopID, m_ColorTop);
        m_RenderMaterial.SetColor(m_ColorBotID, m_ColorBot);
        m_RenderMaterial.SetVector(m_ScreenBoundariesID, m_ScreenBoundaries);

        UpdateShaderParameters();
        return m_RenderMaterial;
    }

    public Material GetRenderMaterial() {
        return m_RenderMaterial;
    }

    /// <summary>
    /// Returns A = (x1-x2)/(y1-y2) and B = (x1·y2 - y1·x2)/(y1-y2), so x = A·y - B passes through
    /// both points. For example, (0,0) and (1,1) give (1,0), which is x = y. When the y values
    /// match, 1/0 is infinite and the scale falls back to 1.
    /// </summary>
    Vector2 ComputeCoefficients(Vector2 p1, Vector2 p2) {
        float a = p1.x - p2.x;
        float b = p1.x * p2.y - p1.y * p2.x;
        float c = 1f / (p1.y - p2.y);

        if (float.IsInfinity(c)) {
            c = 1f;
        }

        return new Vector2(a * c, b * c);
    }

    Vector2 GetCornerPosition(Vector2 size, Vector2 cornerNormalizedPosition, float roundOffset) {
        Vector2 xAxis = ParentTransform.TransformDirection(new Vector2(1f, 0f));
        Vector2 yAxis = ParentTransform.TransformDirection(new Vector2(0f, 1f));
        Vector2 sizeDivBy2 = size * 0.5f;
        return xAxis * sizeDivBy2.x * cornerNormalizedPosition.x + yAxis * sizeDivBy2.y * cornerNormalizedPosition.y;
    }

    Vector2 GetSize() {
        // UseParentSize takes the size from the grandparent RectTransform instead of
        // ParentTransform.
        if (UseParentSize) {
            return ((RectTransform)ParentTransform.parent).sizeDelta;
        } else {
            return ParentTransform.sizeDelta;
        }
    }
}
