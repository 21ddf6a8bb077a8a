/*
 * Hint animation effect that sets the fill origin of its head mask, tints its images, and plays
 * the sound matching its hint type.
 */
using UnityEngine;


public class HintFX : MonoBehaviour
{
    public UnityEngine.UI.Image HeadMask;
    public SkinnedImage[] Images;
    public HintType Type;
    

    /// <summary>
    /// Fill starts from the top here and from the bottom in the inverted version; both do nothing
    /// without a head mask.
    /// </summary>
    public void SetDefaultMaskDirection()
    {
        if (HeadMask != null)
        {
            HeadMask.fillOrigin = (int)(UnityEngine.UI.Image.OriginVertical.Top);
        }
    }


    public void SetInvertMaskDirection()
    {
        if (HeadMask != null)
        {
            HeadMask.fillOrigin = (int)(UnityEngine.UI.Image.OriginVertical.Bottom);
        }
    }


    public void SetSkinColor(SkinColor skinColor)
    {
        if (Images != null)
        {
            for (int i = 0; i < Images.Length; ++i)
            {
                Images[i].SetSkinColor(skinColor);
            }
        }
    }


    /// <summary>
    /// Hint types other than Move, Rotate and Undo play no sound.
    /// </summary>
    public void OnPlaySound()
    {
        switch (Type)
        {
            case HintType.Move:
                SoundManager.Instance.OnHintDrop();
                break;

            case HintType.Rotate:
                SoundManager.Instance.OnHintTurn();
                break;

            case HintType.Undo:
                SoundManager.Instance.OnHintUndo();
                break;
        }
    }
}
