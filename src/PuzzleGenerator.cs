/*
 * Builds a puzzle by working backward from freshly allocated rune arrays. Each step invents a drop
 * or drag whose token would complete lines, then rewrites the arrays into the state before that
 * move, so play order is the reverse of generation order. Tokens are then randomly rotated and
 * colours renumbered, and PuzzleAnalyser counts the solutions. A puzzle with a solution count
 * outside the requested range, or with a solution shorter than the token list, is rejected as
 * null. The static backup arrays are shared by every call.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Generates a puzzle.
/// </summary>
public static class PuzzleGenerator
{
    /// <summary>
    /// Snapshot of the rune layers taken before drag attempts. It is sized to the full grid so
    /// CopyState can copy a whole layer back.
    /// </summary>
    static RuneType[]	s_BackupHRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];
    static RuneType[]	s_BackupVRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];

    ///<summary>Generates a random puzzle</summary>
    public static PuzzleInfo	Generate(bool[] boardShape, int minTokens, int maxTokens, int minSolutions, int maxSolutions, int maxColors, int dragProbability)
    {
        // Uses a new unseeded System.Random, so results differ from call to call.
        return (Generate(new System.Random(), boardShape, minTokens, maxTokens, minSolutions, maxSolutions, maxColors, dragProbability));
    }
		
    ///<summary>Generates a random puzzle given a random seed</summary>
    public static PuzzleInfo	Generate(System.Random random, bool[] boardShape, int minTokens, int maxTokens, int minSolutions, int maxSolutions, int maxColors, int dragProbability)
    {
        PuzzleInfo				puzzleInfo = new PuzzleInfo();
        // The shape is cloned, so later changes to the caller's array do not reach the puzzle.
        if (boardShape != null)
        { puzzleInfo.BoardShape = (bool[])boardShape.Clone(); }
        puzzleInfo.HRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];
        puzzleInfo.VRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];
        puzzleInfo.Tokens = new List<PuzzleInfo.TokenInfo>();

        // The upper bound is inclusive: min 3 and max 5 give 3, 4 or 5 tokens.
        int		tokenCount = random.Next(minTokens, maxTokens + 1);
        for (int i = 0; i < tokenCount; ++i)
        {
            //random move
            PuzzleInfo.TokenInfo	t = new PuzzleInfo.TokenInfo();
            // dragProbability is a percentage: with 30, a drag is tried first when the draw from 0
            // to 99 is below 30.
            if (random.Next(0, 100) < dragProbability)
            {
                //priority to drag
                if (!GenerateDragMove(random, puzzleInfo, ref t, maxColors))
                {
                    // If neither kind of move can be made, the loop ends early, so a puzzle can
                    // have fewer than minTokens tokens.
                    if (!GenerateDropMove(random, puzzleInfo, ref t, maxColors))
                    { break; }
                }
            }
            else
            {
                if (!GenerateDropMove(random, puzzleInfo, ref t, maxColors))
                {
                    if (!GenerateDragMove(random, puzzleInfo, ref t, maxColors))
                    { break; }
                }
            }
            // The token is prepended because each step invents a move that comes before those
            // already generated; the last generated token is played first.
            puzzleInfo.Tokens.Insert(0, t);
        }
        //randomly rotate tokens
        for (int i = 0; i < puzzleInfo.Tokens.Count; ++i)
        {
            if (random.Next(0, 2) == 0)
            {
                // A swapped token can still be played as generated, because the analyser tries
                // both orientations whenever the two runes differ.
                puzzleInfo.Tokens[i] = new PuzzleInfo.TokenInfo(puzzleInfo.Tokens[i].VerticalRuneType, puzzleInfo.Tokens[i].HorizontalRuneType);
            }
        }

        //cleanup runes (avoid Col1-Row1-Col2-Row2...)
        Cleanup(puzzleInfo);

        //analyse to see if the puzzle has a solution and how many it has
        puzzleInfo.Solutions = PuzzleAnalyser.GetSolutions(puzzleInfo);
        // Both bounds are inclusive.
        if (puzzleInfo.Solutions.Count < minSolutions || puzzleInfo.Solutions.Count > maxSolutions)
        {
            return (null);
        }
				
        //validate the puzzle
        for (int i = 0; i < puzzleInfo.Solutions.Count; ++i)
        {
            // A solution shorter than the token list means the board empties before every token is
            // played, so the puzzle is rejected.
            if (puzzleInfo.Solutions[i].Moves.Count < puzzleInfo.Tokens.Count)
            {
                return (null);      //solution shortcut found
            }
        }

        return (puzzleInfo);
    }
		
    /// <summary>
    /// Dimension 0 scans row coord and dimension 1 scans column coord. Every tile in the line,
    /// usable or not, must be None.
    /// </summary>
    private static bool		IsCleared(RuneType[] runes, int coord, int dimension)
    {
        for (int i = 0; i < Board.BOARD_SIZE; ++i)
        {
            int tileIndex = (dimension == 0 ? PuzzleAnalyser.GetTileIndex(i, coord) : PuzzleAnalyser.GetTileIndex(coord, i));
            if (runes[tileIndex] != RuneType.None)
            { return (false); }
        }
        return (true);
    }
		
    /// <summary>
    /// Counts the usable tiles in the line, using the same dimension convention as IsCleared.
    /// </summary>
    private static int	GetLength(bool[] boardShape, int coord, int dimension)
    {
        int		length = 0;
        for (int i = 0; i < Board.BOARD_SIZE; ++i)
        {
            int tileIndex = (dimension == 0 ? PuzzleAnalyser.GetTileIndex(i, coord) : PuzzleAnalyser.GetTileIndex(coord, i));
            if (boardShape[tileIndex])
            { ++length; }
        }
        return (length);
    }
		
    private static bool	GenerateDropMove(System.Random random, PuzzleInfo puzzleInfo, ref PuzzleInfo.TokenInfo tokenInfo, int maxColors)
    {
        //pick a random index that is top-left of a free line or at the intersection of the two
        List<int>	tilesToFill = new List<int>();
        // A tile qualifies when, in each layer, it either holds a rune already or its whole line
        // in that layer is empty, so a new line can be laid there.
        for (int x = 0; x < Board.BOARD_SIZE; ++x)
        {
            for (int y = 0; y < Board.BOARD_SIZE; ++y)
            {
                int index = PuzzleAnalyser.GetTileIndex(x, y);
                if (!puzzleInfo.BoardShape[index])
                { continue; }
                if (puzzleInfo.HRunes[index] == RuneType.None && !IsCleared(puzzleInfo.HRunes, y, 0))
                { continue; }
                if (puzzleInfo.VRunes[index] == RuneType.None && !IsCleared(puzzleInfo.VRunes, x, 1))
                { continue; }
                tilesToFill.Add(index);
            }
        }
        if (tilesToFill.Count == 0)
        { return (false); }
        int		fillIndex = tilesToFill[random.Next(0, tilesToFill.Count)];
				
        //generate a vertical/horizontal line(s) or reuse existing one(s)
        if (puzzleInfo.HRunes[fillIndex] == RuneType.None)
        {
            // Lays the new colour on every other usable tile of the row, so dropping the token
            // here completes that row.
            tokenInfo.HorizontalRuneType = PickRandomColor(random, maxColors);
            GenerateAt(fillIndex, puzzleInfo.BoardShape, puzzleInfo.HRunes, tokenInfo.HorizontalRuneType, 0);
        }
        else
        {
            // The existing rune becomes the token's rune and the tile is emptied, so the tile is
            // empty before the drop and the token brings the rune back.
            tokenInfo.HorizontalRuneType = puzzleInfo.HRunes[fillIndex];
            puzzleInfo.HRunes[fillIndex] = RuneType.None;
        }
        if (puzzleInfo.VRunes[fillIndex] == RuneType.None)
        {
            tokenInfo.VerticalRuneType = PickRandomColor(random, maxColors);
            GenerateAt(fillIndex, puzzleInfo.BoardShape, puzzleInfo.VRunes, tokenInfo.VerticalRuneType, 1);
        }
        else
        {
            tokenInfo.VerticalRuneType = puzzleInfo.VRunes[fillIndex];
            puzzleInfo.VRunes[fillIndex] = RuneType.None;
        }
				
        // Both layers of the chosen tile are now None, which CanDrop requires when the analyser
        // replays this drop.
        return (true);
    }
		
    private static bool	GenerateDragMove(System.Random random, PuzzleInfo puzzleInfo, ref PuzzleInfo.TokenInfo tokenInfo, int maxColors)
    {
        //reuse existing ones
        List<int>	sourceIndices = new List<int>();
        List<int>	destIndices = new List<int>();
        for (int sourceIndex = 0; sourceIndex < puzzleInfo.BoardShape.Length; ++sourceIndex)
        {
            if (!puzzleInfo.BoardShape[sourceIndex])
            { continue; }
            int	sourceX = GetX(sourceIndex);
            int	sourceY = GetY(sourceIndex);
            // The source must meet the same per-layer condition as a drop tile.
            if (puzzleInfo.HRunes[sourceIndex] == RuneType.None && !IsCleared(puzzleInfo.HRunes, sourceY, 0))
            { continue; }
            if (puzzleInfo.VRunes[sourceIndex] == RuneType.None && !IsCleared(puzzleInfo.VRunes, sourceX, 1))
            { continue; }
            for (int destIndex = 0; destIndex < puzzleInfo.BoardShape.Length; ++destIndex)
            {
                if (destIndex == sourceIndex || !puzzleInfo.BoardShape[destIndex])
                { continue; }
                int		destX = GetX(destIndex);
                int		destY = GetY(destIndex);
                // A destination layer is blocked when the tile is empty there but its line is not.
                // The pair is kept if at least one layer is open.
                bool	horBlocked = (puzzleInfo.HRunes[destIndex] == RuneType.None && !IsCleared(puzzleInfo.HRunes, destY, 0));
                bool	verBlocked = (puzzleInfo.VRunes[destIndex] == RuneType.None && !IsCleared(puzzleInfo.VRunes, destX, 1));
                if (horBlocked && verBlocked)
                { continue; }
                sourceIndices.Add(sourceIndex);
                destIndices.Add(destIndex);
            }
        }
				
        // Takes the snapshot so each failed attempt can be undone before the next pair is tried.
        PuzzleAnalyser.CopyState(s_BackupHRunes, puzzleInfo.HRunes);
        PuzzleAnalyser.CopyState(s_BackupVRunes, puzzleInfo.VRunes);
				
        while (sourceIndices.Count > 0)
        {
            //pick a random source/dest
            int				choiceIndex = random.Next(0, sourceIndices.Count);
            int				sourceIndex = sourceIndices[choiceIndex];
            int				destIndex = destIndices[choiceIndex];
				
            //horizontal: reuse or create a move
            HandleDragDimension(random, puzzleInfo.BoardShape, puzzleInfo.HRunes, sourceIndex, destIndex, 0, out tokenInfo.HorizontalRuneType, maxColors);
            HandleDragDimension(random, puzzleInfo.BoardShape, puzzleInfo.VRunes, sourceIndex, destIndex, 1, out tokenInfo.VerticalRuneType, maxColors);

            // The analyser only drags from a tile that holds a rune, so the attempt succeeds only
            // if the rebuilt source has one. Otherwise the pair is discarded and the snapshot
            // restored.
            if (puzzleInfo.HRunes[sourceIndex] != RuneType.None || puzzleInfo.VRunes[sourceIndex] != RuneType.None)
            { return (true); }

            sourceIndices.RemoveAt(choiceIndex);
            destIndices.RemoveAt(choiceIndex);
            PuzzleAnalyser.CopyState(puzzleInfo.HRunes, s_BackupHRunes);
            PuzzleAnalyser.CopyState(puzzleInfo.VRunes, s_BackupVRunes);
        }
        // Runes left in tokenInfo by failed attempts are overwritten if the caller's fallback drop
        // succeeds.
        return (false);
    }

    /// <summary>
    /// Rewrites one layer into its state before a drag from sourceIndex to destIndex, and picks the
    /// token's rune for that layer. Dimension 0 is the horizontal layer, which works on rows;
    /// dimension 1 is the vertical layer, which works on columns.
    /// </summary>
    private static void	HandleDragDimension(System.Random random, bool[] boardShape, RuneType[] runes, int sourceIndex, int destIndex, int dimension, out RuneType tokenRuneType, int maxColors)
    {
        // The line holding each tile in this layer: the row (Y) for dimension 0 and the column (X)
        // for dimension 1.
        int		sourceCoord = GetCoordinate(sourceIndex, 1 - dimension);
        int		destCoord = GetCoordinate(destIndex, 1 - dimension);
        // Computed before any change. A second line through the destination may be laid only if
        // the destination and its line are empty and it lies on a different line from the source.
        bool	checkOtherWhatif = (runes[destIndex] == RuneType.None && IsCleared(runes, destCoord, dimension) && sourceCoord != destCoord);

        if (runes[sourceIndex] == RuneType.None)
        {
            //generate if	there are more than 1 tile to fill with this colour
            if (GetLength(boardShape, sourceCoord, dimension) > 1)
            {
                // The token colour must differ from the destination rune that moves into the
                // source below. If they matched, the source's line would already be uniform before
                // the drag and would have been cleared.
                tokenRuneType = PickRandomColorExcept(random, maxColors, runes[destIndex]);
                GenerateAt(sourceIndex, boardShape, runes, tokenRuneType, dimension);
                // Before the drag, the source holds what the drag will carry to the destination,
                // and the destination is empty in this layer.
                runes[sourceIndex] = runes[destIndex];
                runes[destIndex] = RuneType.None;
                //drag nothing at random or a new colour
                if (checkOtherWhatif && random.Next(0, 2) == 0)
                {
                    // The carried colour must differ from the token so the source line is not
                    // already complete. Laying it on the destination's line lets the drag complete
                    // that line as well.
                    runes[sourceIndex] = PickRandomColorExcept(random, maxColors, tokenRuneType);
                    GenerateAt(destIndex, boardShape, runes, runes[sourceIndex], dimension);
                }
            }
            else
            {
                // A line with at most one usable tile gets no generated line: the token's rune is
                // random and the layer is left as it is.
                tokenRuneType = PickRandomColor(random, maxColors);
            }
        }
        else
        {
            // The rune now at the source is the one the token brings.
            tokenRuneType = runes[sourceIndex];
            //reuse of dragging destination or just clear something? (but we cant when they are on the same coord)
            if (sourceCoord == destCoord || !WouldClear(boardShape, runes, sourceIndex, runes[destIndex], dimension))
            {
                runes[sourceIndex] = runes[destIndex];
                runes[destIndex] = RuneType.None;
            }
            else
            {
                runes[sourceIndex] = RuneType.None;
            }
            //generate origin
            if (checkOtherWhatif && random.Next(0, 2) == 0)
            {
                RuneType	whatifType = PickRandomColor(random, maxColors);
                // The carried colour is used only if it leaves the source line incomplete. In that
                // case it fills the destination's line, so the drag completes that line.
                if (!WouldClear(boardShape, runes, sourceIndex, whatifType, dimension))
                {
                    runes[sourceIndex] = whatifType;
                    GenerateAt(destIndex, boardShape, runes, runes[sourceIndex], dimension);
                }
            }
        }
    }
		
    /// <summary>
    /// Temporarily writes the rune into the tile, checks whether that tile's row (dimension 0) or
    /// column (dimension 1) would then be uniform over usable tiles, and restores the tile.
    /// Example: in a row of A, None, A, testing A at the middle returns true.
    /// </summary>
    private static bool	WouldClear(bool[] boardShape, RuneType[] runes, int whatifTileIndex, RuneType whatifRuneType, int dimension)
    {
        RuneType	backupRuneType = runes[whatifTileIndex];
        runes[whatifTileIndex] = whatifRuneType;
        bool		result;
        if (dimension == 0)
        { result = PuzzleAnalyser.GetRowRuneType(boardShape, runes, GetCoordinate(whatifTileIndex, 1 - dimension)) != RuneType.None; }
        else
        { result = PuzzleAnalyser.GetColRuneType(boardShape, runes, GetCoordinate(whatifTileIndex, 1 - dimension)) != RuneType.None; }
        runes[whatifTileIndex] = backupRuneType;
        return (result);
    }
		
    private static int	GetCoordinate(int tileIndex, int dimension)
    {
        // Dimension 0 gives X and 1 gives Y. Callers pass 1 - dimension to get the index of the
        // line in that layer.
        return (dimension == 0 ? GetX(tileIndex) : GetY(tileIndex));
    }
		
    private static int	GetX(int tileIndex)
    {
        return (tileIndex % Board.BOARD_SIZE);
    }
		
    private static int	GetY(int tileIndex)
    {
        // With a BOARD_SIZE of 4, tile 9 has x = 1 and y = 2.
        return (tileIndex / Board.BOARD_SIZE);
    }
		
    //generate a line at given tile position
    private static void GenerateAt(int tileIndex, bool[] boardShape, RuneType[] runes, RuneType runeType, int dimension)
    {
        int x = GetX(tileIndex);
        int y = GetY(tileIndex);
        for (int c = 0; c < Board.BOARD_SIZE; ++c)
        {
            int fillIndex = (dimension == 0 ? PuzzleAnalyser.GetTileIndex(c, y) : PuzzleAnalyser.GetTileIndex(x, c));
            // The given tile itself is skipped and unusable tiles are left alone, so the line
            // lacks a rune only at that tile.
            if (c != (dimension == 0 ? x : y) && boardShape[fillIndex])
            { runes[fillIndex] = runeType; }
        }
    }
		
    //get a new random colour
    private static RuneType	PickRandomColor(System.Random random, int maxColors)
    {
        // The upper bound is exclusive: maxColors 3 gives types 1, 2 or 3.
        return ((RuneType)(random.Next(1, 1 + maxColors)));
    }
		
    //get a new random colour, different from a given colour
    private static RuneType	PickRandomColorExcept(System.Random random, int maxColors, RuneType notThisColor)
    {
        RuneType	result;
        do
        {
            // Retries until the pick differs from the excluded colour.
            result = PickRandomColor(random, maxColors);
        } while (result == notThisColor);
        return (result);
    }
		
    /// <summary>
    /// Renumbers rune colours in order of first appearance.
    /// </summary>
    public static void Cleanup(PuzzleInfo puzzleInfo)
    {
        // Numbering starts at Color1 and goes up in order of first appearance.
        RuneType			current = RuneType.Color1;
        RuneType[]			permutation = new RuneType[5];
        // Tiles are scanned in index order, horizontal layer before vertical, and then the tokens,
        // all through one shared mapping, so token colours still match the lines they complete.
        // Example: if the first rune seen is colour 3, it becomes Color1 everywhere, and the next
        // new colour becomes Color2.
        for (int tileIndex = 0; tileIndex < puzzleInfo.BoardShape.Length; ++tileIndex)
        {
            HandlePermutation(permutation, ref puzzleInfo.HRunes[tileIndex], ref current);
            HandlePermutation(permutation, ref puzzleInfo.VRunes[tileIndex], ref current);
        }
        for (int i = 0; i < puzzleInfo.Tokens.Count; ++i)
        {
            RuneType		hrune = puzzleInfo.Tokens[i].HorizontalRuneType;
            RuneType		vrune = puzzleInfo.Tokens[i].VerticalRuneType;
            HandlePermutation(permutation, ref hrune, ref current);
            HandlePermutation(permutation, ref vrune, ref current);
            // The token's runes are copied to locals, remapped, and written back as a new
            // TokenInfo.
            puzzleInfo.Tokens[i] = new PuzzleInfo.TokenInfo(hrune, vrune);
        }
    }

    private static void HandlePermutation(RuneType[] permutation, ref RuneType runeType, ref RuneType current)
    {
        if (runeType != RuneType.None)
        {
            // A colour whose slot is still None has no mapping yet, so it takes the next number.
            if (permutation[(int)runeType] == RuneType.None)
            {
                permutation[(int)runeType] = current;
                current++;
            }
            runeType = permutation[(int)runeType];
        }
    }
}
