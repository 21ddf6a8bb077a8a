/// <summary>
/// Enumerations for shadows, skin colors, puzzle difficulty, hints and rune colors, each numbered
/// implicitly from zero in declaration order.
/// </summary>
public enum ShadowType
{
    Rune,
    Tile,
    Button,
    Other,
    RuneTile
}
public enum SkinColor
{
    /// <summary>
    /// Inserting or reordering members shifts every later value wherever these are stored as
    /// integers.
    /// </summary>
    BackgroundTop,
    MenuBase,
    Unused,
    MenuEmphasized,
    ShadowTop,
    MultiplyShadow,
    Hint,
    LegalMove,
    IllegalMove,
    TilePrimary,
    TileSecondary,
    RuneColor1,
    RuneColor2,
    RuneColor3,
    RuneColor4,
    Transition,
    Bubble,
    EndGameBackground,
    EndGameShareButtons,
    ButtonContent,
    Button,
    EndGamePlayButton,
    None,
    HintHighlighted,
    Green,
    Default,
    DragSourcePrimary,
    DragSourceSecondary
}
public enum PuzzleDifficulty
{
    Easy,
    Normal,
    Hard
}
public enum HintType
{
    None,
    Move,
    Rotate,
    Undo
}
public enum HintMode
{
    Manual,
    Immediate,
    Delayed
}
public enum RuneType
{
    /// <summary>
    /// None is zero, so an uninitialised RuneType field reads as None.
    /// </summary>
    None,
    Color1,
    Color2,
    Color3,
    Color4
}
