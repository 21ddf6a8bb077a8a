/*
 * Runs the startup sequence. On enable it starts social authentication, prepares the game panel
 * and colours two groups of images with rune colours chosen by the active skin. OnAnimationEnd
 * only sets a flag; the next Update opens the game panel and hides this panel, so the hand-off
 * happens one frame later, outside the call that reported the end.
 */
using UnityEngine;

public class StartupSequencePanel : MonoBehaviour
{
    public GamePanel GamePanel;
    public SkinnedImage[] SkinnedImages1;
    public SkinnedImage[] SkinnedImages2;

    private bool m_Start;

    public void OnEnable()
    {
        GameInfo.Instance.GetSocialManager().OnAuthenticate();
        GamePanel.Prepare();

        // The default pair is rune colours 1 and 2. The listed skins swap the second for colour 4
        // or colour 3, and BlueLagoon uses 4 and 1. Any other skin index keeps the default.
        SkinColor skinColor1 = SkinColor.RuneColor1;
        SkinColor skinColor2 = SkinColor.RuneColor2;
        switch (GameInfo.Instance.GetActiveSkinIndex())
        {
            case (int)BuildSkinIndex.BloodyMary:
            case (int)BuildSkinIndex.Margarita:
            case (int)BuildSkinIndex.SingaporeSling:
            case (int)BuildSkinIndex.Hurricane:
            case (int)BuildSkinIndex.ApricotBrandySour:
                skinColor2 = SkinColor.RuneColor4;
                break;
            case (int)BuildSkinIndex.Screwdriver:
            case (int)BuildSkinIndex.PinkLady:
            case (int)BuildSkinIndex.BlueberryFizz:
            case (int)BuildSkinIndex.PinaColada:
                skinColor2 = SkinColor.RuneColor3;
                break;
            case (int)BuildSkinIndex.BlueLagoon:
                skinColor1 = SkinColor.RuneColor4;
                skinColor2 = SkinColor.RuneColor1;
                break;
        }

        for (int j = 0; j < SkinnedImages1.Length; ++j)
        {
            SkinnedImages1[j].SetSkinColor(skinColor1);
        }
        for (int j = 0; j < SkinnedImages2.Length; ++j)
        {
            SkinnedImages2[j].SetSkinColor(skinColor2);
        }
    }

    public void OnPlayGameStartSound()
    {
        SoundManager.Instance.OnGameStart();
    }

    public void OnStartMusic()
    {
        MusicManager.Instance.OnStartMusic();
    }

    public void OnPlayLogoAnimation()
    {
        SoundManager.Instance.OnLogoAnimation();
    }

    public void OnAnimationEnd()
    {
        m_Start = true;
    }

    public void Update()
    {
        if (m_Start)
        {
            // Clearing the flag before opening means the game panel is opened once per
            // OnAnimationEnd.
            m_Start = false;
            GamePanel.Open();
            gameObject.SetActive(false);
        }
    }
}
