using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Localized strings, read from Resources/Localization.json. A tag starting with '%' is a key
/// and is looked up in the current language; any other text is shown as it is. LocalizedTexts
/// register here and follow language changes.
/// </summary>
public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager Instance { get { return m_Instance; } }

    private const string RESOURCE_NAME = "Localization";

    /// <summary>
    /// One key and its string in each language, as stored in the data file.
    /// </summary>
    [System.Serializable]
    public class LocalizedString
    {
        public string Key;
        public string English;
        public string French;
    }

    [System.Serializable]
    private class LocalizationData
    {
        public List<LocalizedString> Strings = new List<LocalizedString>();
    }

    private Dictionary<string, LocalizedString> m_Strings;
    private Language m_Language = Language.English;
    private List<LocalizedText> m_Texts = new List<LocalizedText>();

    /// <summary>
    /// The string for a '%' key in the current language. A key with no entry is returned as it
    /// is, so a missing string shows up on screen.
    /// </summary>
    public string Localize(string tag)
    {
        if (string.IsNullOrEmpty(tag) || tag[0] != '%')
        {
            return tag;
        }

        LoadStrings();

        LocalizedString entry;
        if (!m_Strings.TryGetValue(tag, out entry))
        {
            return tag;
        }

        string localized = m_Language == Language.French ? entry.French : entry.English;
        // A string missing in one language falls back to English.
        return string.IsNullOrEmpty(localized) ? entry.English : localized;
    }

    /// <summary>
    /// Every registered text shows itself again in the new language.
    /// </summary>
    public void SetLanguage(Language language)
    {
        m_Language = language;

        List<LocalizedText> texts = new List<LocalizedText>(m_Texts);
        for (int i = 0; i < texts.Count; ++i)
        {
            texts[i].OnLanguageChanged();
        }
    }

    public void Register(LocalizedText text)
    {
        if (!m_Texts.Contains(text))
        {
            m_Texts.Add(text);
        }
    }

    public void Unregister(LocalizedText text)
    {
        m_Texts.Remove(text);
    }

    private void LoadStrings()
    {
        if (m_Strings != null)
        {
            return;
        }

        m_Strings = new Dictionary<string, LocalizedString>();
        TextAsset asset = Resources.Load<TextAsset>(RESOURCE_NAME);
        if (asset == null)
        {
            Debug.Log("Missing localization resource " + RESOURCE_NAME);
            return;
        }

        LocalizationData data = JsonUtility.FromJson<LocalizationData>(asset.text);
        for (int i = 0; i < data.Strings.Count; ++i)
        {
            m_Strings[data.Strings[i].Key] = data.Strings[i];
        }
    }

    static LocalizationManager m_Instance;
    /// <summary>
    /// The last instance to wake wins. The strings are read here, before any text asks for them.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        LoadStrings();
    }
}
