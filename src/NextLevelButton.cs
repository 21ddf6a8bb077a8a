/*
 * End-game button for the next level. It can show a prize label instead of the play icon, uses its
 * own press sounds and forwards clicks to EndGamePanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextLevelButton : BaseButton {
    public EndGamePanel EndGamePanel;
    public Graphic PlayIcon;
    public Graphic WinAPrizeText;

    public void SetWinPrize(bool winPrize) {
        PlayIcon.enabled = !winPrize;
        WinAPrizeText.enabled = winPrize;
    }

    protected override void OnButtonDownSFX() {
        SoundManager.Instance.OnPlayButtonDown();
    }

    protected override void OnButtonUpSFX() {
        SoundManager.Instance.OnPlayButtonUp();
    }

    public override void OnClick() {
        EndGamePanel.OnNextLevelButtonClick();
    }
}
