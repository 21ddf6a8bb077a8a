/// <summary>
/// Define the different possibilities for a position on the screen.
/// </summary>
public enum ScreenPosition
{
    /// <summary>
    /// Laid out row by row as a 3x3 grid, so the row is value / 3 and the column is value % 3. For
    /// example, LowerRight is 8, which gives row 2, column 2.
    /// </summary>
    UpperLeft, UpperMiddle, UpperRight,
    Left,      Middle,      Right,
    LowerLeft, LowerMiddle, LowerRight
}
