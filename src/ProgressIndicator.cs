/*
 * Draws a credit bar whose width is the share of credits earned out of the maximum, scaled to the
 * parent's width. Init or InitInvisible must run first. Both hide the object, and Open shows and
 * redraws the bar only if Init was the one called.
 */
using UnityEngine;

public class ProgressIndicator : MonoBehaviour
{
    public RectTransform ProgressBar;

    private int m_MaxCredits;
    private int m_NumCredits;

    private bool m_Visible;
    
    public void Init(int numCredits, int maxCredits)
    {
        m_NumCredits = numCredits;
        m_MaxCredits = maxCredits;
        gameObject.SetActive(false);
        m_Visible = true;
    }

    public void InitInvisible()
    {
        gameObject.SetActive(false);
        m_Visible = false;
    }

    public void Open()
    {
        if (m_Visible)
        {
            gameObject.SetActive(true);
            SetCredits(m_NumCredits);
        }
    }

    public void SetCredits(int numCredits)
    {
        if (m_Visible)
        {
            m_NumCredits = numCredits;

            float width = transform.parent.GetComponent<RectTransform>().sizeDelta.x;

            // Progress is clamped to 0..1. For example, 30 of 60 credits in a 400-wide parent
            // gives a 200-wide bar shifted by (200 - 400) / 2 = -100, which puts its left edge on
            // the parent's left edge if the bar is centre-anchored.
            float progress = Mathf.Clamp01(numCredits / (float)m_MaxCredits);
            ProgressBar.sizeDelta = new Vector2(progress * width, ProgressBar.sizeDelta.y);
            ProgressBar.anchoredPosition = new Vector2((ProgressBar.sizeDelta.x - width) * 0.5f, ProgressBar.anchoredPosition.y);
        }
    }
}
