using UnityEngine;

/// <summary>
/// Asks the player to rate the game. RateButton opens the store page and DontRateButton declines;
/// both close the panel, and the next puzzle follows.
/// </summary>
public class RatePanel : MonoBehaviour
{
    public Animator Animator;
    public GamePanel GamePanel;

    public void Open()
    {
        gameObject.SetActive(true);
    }

    public void Close()
    {
        // Panel stays active here; only OnAnimationEnd hides it.
        Animator.Play("CreditsPanelClose");
    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
        GamePanel.GetPuzzleManager().OnNextPuzzle(true);
    }
}
