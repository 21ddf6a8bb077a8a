using System;
using System.Collections.Generic;

/// <summary>
/// One puzzle: the board's shape, the runes on its tiles and the tokens to place, row-major with
/// index x + y * Board.BOARD_SIZE. Training puzzles come from data; generated ones from
/// PuzzleGenerator.
/// </summary>
[Serializable]
public class PuzzleInfo
{
    /// <summary>
    /// The rune pair of one token, as it comes before the player turns it.
    /// </summary>
    [Serializable]
    public struct TokenInfo
    {
        public RuneType HorizontalRuneType;
        public RuneType VerticalRuneType;

        public TokenInfo(RuneType horizontalRuneType, RuneType verticalRuneType)
        {
            HorizontalRuneType = horizontalRuneType;
            VerticalRuneType = verticalRuneType;
        }
    }

    /// <summary>
    /// True where the board has a tile. A full board unless the puzzle says otherwise.
    /// </summary>
    public bool[] BoardShape = new bool[] { true, true, true, true, true, true, true, true, true };
    public RuneType[] HRunes;
    public RuneType[] VRunes;
    public List<TokenInfo> Tokens = new List<TokenInfo>();
    /// <summary>
    /// Filled by PuzzleAnalyser.GetSolutions, not read from data; the hints follow them.
    /// </summary>
    public List<PuzzleSolution> Solutions = new List<PuzzleSolution>();
    public HintMode HintMode = HintMode.Manual;
    public bool DisableTurn;
    public bool DisableDrag;
    /// <summary>
    /// Localization keys shown one after the other before the puzzle can be played.
    /// </summary>
    public string[] TutorialStrings;
    public string PresentationString;
    /// <summary>
    /// The board's square corners are top-left and bottom-right; switched, they are top-right and
    /// bottom-left (a board mirrored on one axis).
    /// </summary>
    public bool SwitchCorners;

    /// <summary>
    /// True when the board corner at tile x, y is square rather than rounded.
    /// </summary>
    public bool IsHardCorner(int x, int y)
    {
        int last = Board.BOARD_SIZE - 1;
        if ((x != 0 && x != last) || (y != 0 && y != last))
        {
            return (false);
        }
        bool topLeftDiagonal = (x == 0) == (y == last);
        return (SwitchCorners ? !topLeftDiagonal : topLeftDiagonal);
    }
}
