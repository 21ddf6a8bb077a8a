using UnityEngine;

/// <summary>
/// A colour scheme the player can unlock with credits. Skins are data: GameInfo.Skins is filled
/// from Resources/Skins.json. Elements ask for their colour by SkinColor through GetColor; the
/// colours not stored here are derived from the stored ones.
/// </summary>
[System.Serializable]
public class Skin
{
    private static readonly Color LEGAL_MOVE_COLOR = new Color(0.35f, 0.85f, 0.45f, 1.0f);
    private static readonly Color ILLEGAL_MOVE_COLOR = new Color(0.95f, 0.3f, 0.3f, 1.0f);
    private static readonly Color GREEN_COLOR = new Color(0.2f, 0.7f, 0.4f, 1.0f);

    public string Name;
    public int CreditsCost;

    public Color RuneColor1;
    public Color RuneColor2;
    public Color RuneColor3;
    public Color RuneColor4;
    public Color TileColor1;
    public Color TileColor2;
    public Color BackgroundColorTop;
    public Color BackgroundColorBot;
    public Color ShadowColorTop;
    public Color ShadowColorBot;
    public Color ButtonColor;
    public Color ButtonContentColor;
    public Color BubbleColor;

    public bool InfiniteShadows;
    public float RuneShadowLength = 20.0f;
    public float TileShadowLength = 30.0f;
    public float ButtonShadowLength = 20.0f;

    /// <summary>
    /// Colour for a skinned element. None is never applied by the elements; it gives white.
    /// </summary>
    public Color GetColor(SkinColor skinColor)
    {
        switch (skinColor)
        {
            case SkinColor.BackgroundTop:       return BackgroundColorTop;
            case SkinColor.MenuBase:            return ButtonColor;
            case SkinColor.Unused:              return BackgroundColorBot;
            case SkinColor.MenuEmphasized:      return ButtonContentColor;
            case SkinColor.ShadowTop:           return ShadowColorTop;
            case SkinColor.MultiplyShadow:      return ShadowColorBot;
            case SkinColor.Hint:                return ButtonColor;
            case SkinColor.LegalMove:           return LEGAL_MOVE_COLOR;
            case SkinColor.IllegalMove:         return ILLEGAL_MOVE_COLOR;
            case SkinColor.TilePrimary:         return TileColor1;
            case SkinColor.TileSecondary:       return TileColor2;
            case SkinColor.RuneColor1:          return RuneColor1;
            case SkinColor.RuneColor2:          return RuneColor2;
            case SkinColor.RuneColor3:          return RuneColor3;
            case SkinColor.RuneColor4:          return RuneColor4;
            case SkinColor.Transition:          return BackgroundColorBot;
            case SkinColor.Bubble:              return BubbleColor;
            case SkinColor.EndGameBackground:   return BackgroundColorBot;
            case SkinColor.EndGameShareButtons: return ButtonColor;
            case SkinColor.ButtonContent:       return ButtonContentColor;
            case SkinColor.Button:              return ButtonColor;
            case SkinColor.EndGamePlayButton:   return RuneColor1;
            // Shown over the darkened board while undo is highlighted, so it is the brightest.
            case SkinColor.HintHighlighted:     return Color.white;
            case SkinColor.Green:               return GREEN_COLOR;
            case SkinColor.Default:             return ButtonColor;
            // The tile a drag starts from is lit: its own colour halfway to white.
            case SkinColor.DragSourcePrimary:   return Color.Lerp(TileColor1, Color.white, 0.5f);
            case SkinColor.DragSourceSecondary: return Color.Lerp(TileColor2, Color.white, 0.5f);
            default:                            return Color.white;
        }
    }

    /// <summary>
    /// Colour of a rune: Color1 to Color4 give RuneColor1 to RuneColor4; None is transparent.
    /// </summary>
    public Color GetColor(RuneType runeType)
    {
        switch (runeType)
        {
            case RuneType.Color1: return RuneColor1;
            case RuneType.Color2: return RuneColor2;
            case RuneType.Color3: return RuneColor3;
            case RuneType.Color4: return RuneColor4;
            default:              return new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
    }
}
