/*
 * Registers with SkinManager.Instance in Awake and unregisters in OnDestroy, so SetActiveSkin
 * recolours it through OnSkinChanged. If no manager exists when Awake runs, the image is never
 * told of skin changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An Image coloured by the active skin. SkinColor.None leaves the colour it was given.
/// </summary>
public class SkinnedImage : Image, ISkinnedElement
{
    public SkinColor SkinColor = SkinColor.None;

    protected override void Awake()
    {
        base.Awake();
        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Register(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SkinManager skinManager = SkinManager.Instance;
        if (skinManager != null)
            skinManager.Unregister(this);
    }

    public void OnSkinChanged(Skin skin)
    {
        if (SkinColor != SkinColor.None)
        {
            color = skin.GetColor(SkinColor);
        }
    }

    public void SetSkinColor(SkinColor skinColor)
    {
        // Setting the same colour again does nothing. A new colour shows at once only when a skin
        // is already active; otherwise the next SetActiveSkin applies it.
        if (skinColor != SkinColor)
        {
            SkinColor = skinColor;

            SkinManager skinManager = SkinManager.Instance;
            Skin skin = skinManager != null ? skinManager.GetActiveSkin() : null;
            if (skin != null)
                OnSkinChanged(skin);
        }
    }
}
