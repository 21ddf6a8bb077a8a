/*
 * Syncs the language dropdown with the saved language and applies the player's changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsPanel : MonoBehaviour {
    public Dropdown LanguageDropdown;

    bool m_Enabling;

    private void OnEnable() {
        GameInfo gameInfo = GameInfo.Instance;
        m_Enabling = true;
        // Setting the value can fire the dropdown's change event; the flag makes OnLanguageChanged
        // ignore it.
        LanguageDropdown.value = (int)gameInfo.GetLanguage();
        m_Enabling = false;
    }

    public void OnLanguageChanged() {
        if (!m_Enabling) {
            // The language is applied to localization first, then saved.
            LocalizationManager.Instance.SetLanguage((Language)LanguageDropdown.value);
            GameInfo.Instance.SetLanguage((Language)LanguageDropdown.value);
        }
    }
}
