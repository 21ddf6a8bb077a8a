/*
 * Plays the unlock sequence for a newly earned skin. Open shows the skin's name and rune colours,
 * holds the animator still and mutes the music, and OnPay lets the animation run. The remaining
 * methods each do one step: play sounds, spawn bubbles, unlock and activate the skin stored by
 * Open, unmute the music, start the next puzzle and hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinUnlockPanel : MonoBehaviour
{
    public LocalizedText SkinNameText;
    public GamePanel GamePanel;
    public Animator Animator;
    public Graphic Rune1;
    public Graphic Rune2;
    public Graphic Rune3;
    public Graphic Rune4;
    public BubbleSpawner[] BubbleSpawners;

    private int m_SkinIndex;

    public void Open(int skinIndex)
    {
        gameObject.SetActive(true);

        m_SkinIndex = skinIndex;
        Skin skin = GameInfo.Instance.Skins[skinIndex];

        SkinNameText.text = skin.Name;
        Rune1.color = skin.RuneColor1;
        Rune2.color = skin.RuneColor2;
        Rune3.color = skin.RuneColor3;
        Rune4.color = skin.RuneColor4;

        // A speed of 0 holds the animation in place until OnPay sets it back to 1.
        Animator.speed = 0.0f;

        MusicManager.Instance.OnMuteMusic(1.0f);
    }

    public void OnPay()
    {
        Animator.speed = 1.0f;
    }

    public void OnPlayUnlockAnimationSound()
    {
        SoundManager.Instance.OnUnlockAnimation();
        SoundManager.Instance.OnGameStart();
    }

    public void SpawnBubbles(int id)
    {
        // id indexes BubbleSpawners directly, so it must lie within the array.
        BubbleSpawners[id].SpawnBubbles();
    }

    public void SetSkinActive()
    {
        GameInfo.Instance.UnlockNewSkin();
        // Activates the skin index stored by Open, after the unlock is recorded.
        GameInfo.Instance.SetActiveSkinIndex(m_SkinIndex);
    }

    public void OnUnmuteMusic()
    {
        MusicManager.Instance.OnUnmuteMusic(1.5f);
    }

    public void StartNextPuzzle()
    {
        GamePanel.GetPuzzleManager().OnNextPuzzle(true);
    }

    public void OnAnimationEnd()
    {
        gameObject.SetActive(false);
    }
}
