/*
 * Shows a credit reward with open and close animations and passes the amount on to an optional
 * progress bar. Close only schedules the close animation. Update counts the delay down and plays
 * the animation in the frame it drops below zero, so a delay of 0 closes on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class RewardPanel : MonoBehaviour
{
    public Animator Animator;
    public Text DescriptionText;
    public Text RewardValue;
    public ProgressIndicator ProgressIndicator;

    private int m_Credits;
    /// <summary>
    /// A negative value means no close is pending. Open resets it, so a close scheduled earlier is
    /// dropped.
    /// </summary>
    private float m_CloseDelay = -1.0f;

    public void Open()
    {
        SoundManager.Instance.OnRewardElement();

        m_CloseDelay = -1.0f;
        Animator.Play("RewardPanelOpen");

        if (ProgressIndicator != null)
        {
            ProgressIndicator.Open();
        }
    }

    public void Close(float delay)
    {
        m_CloseDelay = delay;
    }

    public void Update()
    {
        if (m_CloseDelay >= 0.0f)
        {
            m_CloseDelay -= Time.deltaTime;
            if (m_CloseDelay < 0.0f)
            {
                Animator.Play("RewardPanelClose");
            }
        }
    }

    public void SetCredits(int credits)
    {
        m_Credits = credits;
        RewardValue.text = credits.ToString() + "¢";

        if (ProgressIndicator != null)
        {
            ProgressIndicator.SetCredits(credits);
        }
    }

    public int GetCredits()
    {
        return m_Credits;
    }
}
