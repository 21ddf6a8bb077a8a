/*
 * Shows tutorial text with open, close and text-switch animations. SwitchText stores the new text
 * and plays the switch animation, and the text only changes when OnSwitchText runs. If a menu is
 * open when the panel opens, the animator stays paused until OnMenuClose re-enables it.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialPanel : MonoBehaviour
{
    public Animator Animator;
    public Text TutorialText;
    public RoundedCornersRect TutorialTap;
    public GamePanel GamePanel;

    private string m_PendingText;

    public void Open(string text)
    {
        TutorialText.text = text;

        gameObject.SetActive(true);
        // Plays layer 0 from time 0, so reopening always restarts the animation, and the text
        // begins fully transparent.
        Animator.Play("TutorialPanelOpen", 0, 0.0f);
        Animator.enabled = !GamePanel.IsMenuOpened();
        TutorialText.color = ColorHelper.SetAlpha(TutorialText.color, 0.0f);
    }

    public void Close(bool immediate)
    {
        if (immediate)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Animator.Play("TutorialPanelClose");
        }
    }

    public void OnMenuClose()
    {
        Animator.enabled = true;
    }

    public bool IsOpened()
    {
        return gameObject.activeInHierarchy;
    }

    public void SwitchText(string text)
    {
        m_PendingText = text;
        Animator.Play("TutorialPanelSwitch");
    }

    public void OnSwitchText()
    {
        TutorialText.text = m_PendingText;
    }

    public bool IsAcceptingInput()
    {
        return TutorialTap.gameObject.activeInHierarchy;
    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
        // Reapplies the game panel's current UI visibility after hiding, as Update does every
        // frame while shown.
        GamePanel.SetAllUIVisible(GamePanel.IsUIVisible(), false);
    }

    public void Update()
    {
        // Real time doubled and truncated changes parity every half second, so the tap hint shows
        // for 0.5 s and hides for 0.5 s, unaffected by time scale.
        TutorialTap.enabled = ((int)(Time.realtimeSinceStartup * 2.0f) & 0x1) == 0x1;
        GamePanel.SetAllUIVisible(GamePanel.IsUIVisible(), false);
    }
}
