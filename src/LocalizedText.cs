using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Text whose text may be a '%' key: it then shows the string for the key in the current
/// language and shows it again when the language changes. Any other text is shown as it is. Its
/// colour may follow the active skin through SetSkinColor.
/// </summary>
public class LocalizedText : Text, ISkinnedElement
{
    public SkinColor SkinColor = SkinColor.None;

    /// <summary>
    /// The text as it was set, key or not; what is shown is its localized form.
    /// </summary>
    [SerializeField]
    private string m_Tag;

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            m_Tag = value;
            base.text = Localize(value);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // The text may have been set before the LocalizationManager woke, so it is shown again.
        LocalizationManager localizationManager = LocalizationManager.Instance;
        if (localizationManager != null)
        {
            localizationManager.Register(this);
            OnLanguageChanged();
        }

        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Register(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        LocalizationManager localizationManager = LocalizationManager.Instance;
        if (localizationManager != null)
            localizationManager.Unregister(this);

        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Unregister(this);
    }

    /// <summary>
    /// Called by LocalizationManager when the language changes.
    /// </summary>
    public void OnLanguageChanged()
    {
        if (m_Tag != null)
        {
            base.text = Localize(m_Tag);
        }
    }

    public void OnSkinChanged(Skin skin)
    {
        // SkinColor.None leaves the current colour untouched.
        if (SkinColor != SkinColor.None)
        {
            color = skin.GetColor(SkinColor);
        }
    }

    /// <summary>
    /// An unchanged colour is ignored; a new one applies at once if a skin is active.
    /// </summary>
    public void SetSkinColor(SkinColor skinColor)
    {
        if (skinColor != SkinColor)
        {
            SkinColor = skinColor;

            SkinManager skinManager = SkinManager.Instance;
            Skin skin = skinManager != null ? skinManager.GetActiveSkin() : null;
            if (skin != null)
                OnSkinChanged(skin);
        }
    }

    private static string Localize(string tag)
    {
        LocalizationManager localizationManager = LocalizationManager.Instance;
        return localizationManager != null ? localizationManager.Localize(tag) : tag;
    }
}
