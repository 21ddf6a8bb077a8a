/*
 * Main-menu summary panel. A click anywhere on it acts as a click on the menu button. It shows the
 * player's credits when enabled and the current mission text every frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MainMenuPanel : MonoBehaviour, IPointerClickHandler {
    public MenuButton MenuButton;

    public UnityEngine.UI.Text MissionText;
    public UnityEngine.UI.Text CreditsText;
    public GameObject SkinPanelButton;
    public HorizontalSlidePanel HorizontalSlidePanel;

    public void OnPointerClick(PointerEventData data) {
        MenuButton.OnClick();
    }

    public void OnEnable() {
        CreditsText.text = GameInfo.Instance.GetNumCredits().ToString() + "¢";
        MissionText.text = string.Empty;
        // The skin button is shown only when the slide panel has exactly three active children;
        // this is checked once per enable.
        SkinPanelButton.SetActive(HorizontalSlidePanel.GetNumActiveChildren() == 3);
    }

    public void Update() {
        MissionInfo missionInfo = GameInfo.Instance.GetCurrentMission();

        if (missionInfo != null) {
            // Polled every frame, so the text follows mission changes without any event.
            MissionText.text = missionInfo.ToStringMenuPanel();
        } else {
            MissionText.text = string.Empty;
        }
    }
}
