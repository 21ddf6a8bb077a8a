/*
 * Finds every move sequence that empties a puzzle, by depth-first search. Each level plays the
 * next token, either dropped on an empty usable tile or placed by a drag that moves an occupied
 * tile's runes elsewhere. The move is applied to copied rune arrays, complete rows and columns are
 * cleared, and the search recurses. A shared move list grows and shrinks with the recursion and is
 * copied whenever both rune layers are empty. Tiles are stored row-major in flat arrays, with a
 * parallel mask that marks usable tiles.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Solves a puzzle and outputs all possible solutions.
/// </summary>
public static class PuzzleAnalyser
{
    ///<summary>Solves a puzzle and outputs all possible solutions</summary>
    public static List<PuzzleSolution> GetSolutions(PuzzleInfo puzzleInfo)
    {
        //recursively test everything
        List<PuzzleSolution>	solutions = new List<PuzzleSolution>();
        // The search starts at token 0 with the puzzle's own arrays. The recursion only writes to
        // its per-level copies, never to these.
        GetSolutions(	puzzleInfo.Tokens, 0,
					puzzleInfo.BoardShape, puzzleInfo.HRunes, puzzleInfo.VRunes,
					new PuzzleSolution(),
					solutions);
        return (solutions);
    }
		
    private static void GetSolutions(List<PuzzleInfo.TokenInfo> tokens, int tokenIndex,
		                         bool[] board, RuneType[] hRunes, RuneType[] vRunes,
		                         PuzzleSolution currentSolution,
		                         List<PuzzleSolution> solutions)
    {
        //if the puzzle is cleared, save solution
        if (IsCleared(hRunes, vRunes))
        {
            // The moves are copied because currentSolution keeps changing as the search
            // backtracks. A board emptied before every token is used is still recorded, as a
            // shorter solution.
            solutions.Add(new PuzzleSolution(currentSolution));
            return;
        }

        //if we reached the end of the tokens, our puzzle has no solution (at this level). Stop analysing.
        if (tokenIndex >= tokens.Count)
        { return; }

        // Scratch arrays for this level, refilled from the parent state before each trial so that
        // every move starts from the same position; deeper levels allocate their own.
        RuneType[]		childHRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];
        RuneType[]		childVRunes = new RuneType[Board.BOARD_SIZE * Board.BOARD_SIZE];

        //drop each token in each position and analyse the effect
        int				dropsPerTile = (tokens[tokenIndex].HorizontalRuneType == tokens[tokenIndex].VerticalRuneType ? 1 : 2);
        for (int tileIndex = 0; tileIndex < board.Length; ++tileIndex)
        {
            //ignore if impossible
            if (!CanDrop(board, hRunes, vRunes, tileIndex))
            { continue; }
            //drop normally and or rotated, go recurrent
            bool rotate = false;
            for (int i = 0; i < dropsPerTile; ++i)
            {
                CopyState(childHRunes, hRunes);
                CopyState(childVRunes, vRunes);
                currentSolution.Moves.Add(new PuzzleSolution.Move(rotate, tileIndex));
                Drop(tokens[tokenIndex], rotate, childHRunes, childVRunes, tileIndex);
                ClearLines(board, childHRunes, childVRunes);
                GetSolutions(tokens, tokenIndex + 1, board, childHRunes, childVRunes, currentSolution, solutions);
                // Undoes the move after the recursive call, so the shared list matches this level
                // again.
                currentSolution.Moves.RemoveAt(currentSolution.Moves.Count - 1);
                rotate = !rotate;
            }
        }

        //go for each dragging possibility
        for (int sourceIndex = 0; sourceIndex < board.Length; ++sourceIndex)
        {
            // The source must hold at least one rune.
            if (!board[sourceIndex] || (hRunes[sourceIndex] == RuneType.None && vRunes[sourceIndex] == RuneType.None))
            { continue; }
            for (int destIndex = 0; destIndex < board.Length; ++destIndex)
            {
                // Skips a destination that is the source itself, is unusable, or already holds a
                // rune in a layer where the source would move one in.
                if (sourceIndex == destIndex || !board[destIndex] || (hRunes[sourceIndex] != RuneType.None && hRunes[destIndex] != RuneType.None) || (vRunes[sourceIndex] != RuneType.None && vRunes[destIndex] != RuneType.None))
                { continue; }
                bool rotate = false;
                for (int i = 0; i < dropsPerTile; ++i)
                {
                    CopyState(childHRunes, hRunes);
                    CopyState(childVRunes, vRunes);
                    currentSolution.Moves.Add(new PuzzleSolution.Move(rotate, sourceIndex, destIndex));
                    Drag(tokens[tokenIndex], rotate, childHRunes, childVRunes, sourceIndex, destIndex);
                    ClearLines(board, childHRunes, childVRunes);
                    GetSolutions(tokens, tokenIndex + 1, board, childHRunes, childVRunes, currentSolution, solutions);
                    currentSolution.Moves.RemoveAt(currentSolution.Moves.Count - 1);
                    rotate = !rotate;
                }
            }
        }
    }
		
    /// <summary>
    /// Copies source.Length elements, so dest must be at least that long.
    /// </summary>
    public static void CopyState(RuneType[] dest, RuneType[] source)
    {
        for (int i = 0; i < source.Length; ++i)
        { dest[i] = source[i]; }
    }

    public static bool CanDrop(bool[] board, RuneType[] hRunes, RuneType[] vRunes, int tile)
    {
        // A drop needs a usable tile that is empty in both layers.
        return board[tile] && hRunes[tile] == RuneType.None && vRunes[tile] == RuneType.None;
    }
		
    private static void Drop(PuzzleInfo.TokenInfo token, bool rotate, RuneType[] hRunes, RuneType[] vRunes, int tile)
    {
        // Rotating swaps which of the token's runes goes into the horizontal layer.
        hRunes[tile] = rotate ? token.VerticalRuneType : token.HorizontalRuneType;
        vRunes[tile] = rotate ? token.HorizontalRuneType : token.VerticalRuneType;
    }

    /// <summary>
    /// The occupied tile's runes move to the other tile, and the token fills the tile they left.
    /// </summary>
    private static void Drag(PuzzleInfo.TokenInfo token, bool rotate, RuneType[] hRunes, RuneType[] vRunes, int sourceTile, int destTile)
    {
        // A layer that is empty at the source leaves the destination's rune in that layer
        // unchanged.
        if (hRunes[sourceTile] != RuneType.None)
        { hRunes[destTile] = hRunes[sourceTile]; }
        if (vRunes[sourceTile] != RuneType.None)
        { vRunes[destTile] = vRunes[sourceTile]; }
        // Both source layers are then overwritten by the token.
        hRunes[sourceTile] = rotate ? token.VerticalRuneType : token.HorizontalRuneType;
        vRunes[sourceTile] = rotate ? token.HorizontalRuneType : token.VerticalRuneType;
    }

    public static void ClearLines(bool[] board, RuneType[] hRunes, RuneType[] vRunes)
    {
        // Columns are tested in the vertical layer and rows in the horizontal layer. These are
        // separate arrays, so clearing one never changes the other's test.
        for (int i = 0; i < Board.BOARD_SIZE; ++i)
        {
            if (GetColRuneType(board, vRunes, i) != RuneType.None)
            { ClearCol(vRunes, i); }
            if (GetRowRuneType(board, hRunes, i) != RuneType.None)
            { ClearRow(hRunes, i); }
        }
    }
		
    /// <summary>
    /// Returns the one type shared by every usable tile of column x. It returns None if any usable
    /// tile is empty, if the types differ, or if the column has no usable tile. Example: A,
    /// unusable, A gives A; A, None, A gives None.
    /// </summary>
    public static RuneType GetColRuneType(bool[] board, RuneType[] vRunes, int x)
    {
        RuneType type = RuneType.None;
        for (int y = 0; y < Board.BOARD_SIZE; ++y)
        {
            int index = GetTileIndex(x, y);
            if (!board[index])
            { continue; }
            RuneType nextType = vRunes[index];
            if (nextType == RuneType.None)
            { return (RuneType.None); }
            if (type == RuneType.None)
            { type = nextType; }
            else if (type != nextType)
            { return (RuneType.None); }
        }
        return (type);
    }
		
    private static void ClearCol(RuneType[] vRunes, int x)
    {
        // Clears every tile of the column, whether usable or not.
        for (int y = 0; y < Board.BOARD_SIZE; ++y)
        { vRunes[GetTileIndex(x, y)] = RuneType.None; }
    }
		
    /// <summary>
    /// Uses the same rule as GetColRuneType, applied to row y in the horizontal layer.
    /// </summary>
    public static RuneType GetRowRuneType(bool[] board, RuneType[] hRunes, int y)
    {
        RuneType type = RuneType.None;
        for (int x = 0; x < Board.BOARD_SIZE; ++x)
        {
            int index = GetTileIndex(x, y);
            if (!board[index])
            { continue; }
            RuneType nextType = hRunes[index];
            if (nextType == RuneType.None)
            { return (RuneType.None); }
            if (type == RuneType.None)
            { type = nextType; }
            else if (type != nextType)
            { return (RuneType.None); }
        }
        return (type);
    }
		
    private static void ClearRow(RuneType[] hRunes, int y)
    {
        for (int x = 0; x < Board.BOARD_SIZE; ++x)
        { hRunes[GetTileIndex(x, y)] = RuneType.None; }
    }
		
    private static bool IsCleared(RuneType[] hRunes, RuneType[] vRunes)
    {
        // Loops over hRunes' length and indexes vRunes the same way, so both arrays must be the
        // same length.
        for (int i = 0; i < hRunes.Length; ++i)
        {
            if (hRunes[i] != RuneType.None || vRunes[i] != RuneType.None)
            { return (false); }
        }
        return (true);
    }
		
    public static int GetTileIndex(int x, int y)
    {
        // Row-major order: with a BOARD_SIZE of 4, (1, 2) gives 1 + 2 * 4 = 9.
        return (x + y * Board.BOARD_SIZE);
    }
}
