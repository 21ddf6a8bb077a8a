using System;
using System.Collections.Generic;

/// <summary>
/// One way to clear a puzzle: a move for each token, in play order.
/// </summary>
[Serializable]
public class PuzzleSolution
{
    /// <summary>
    /// One token played: dropped on DestTile from the token (SourceTile -1), or, from a drag, the
    /// runes of SourceTile moved onto DestTile while the token fills SourceTile. Rotate is whether
    /// the token is turned.
    /// </summary>
    [Serializable]
    public struct Move
    {
        public bool Rotate;
        public int SourceTile;
        public int DestTile;

        /// <summary>
        /// A drop from the token. Move(false, -1) is the invalid move.
        /// </summary>
        public Move(bool rotate, int destTile)
        {
            Rotate = rotate;
            SourceTile = -1;
            DestTile = destTile;
        }

        public Move(bool rotate, int sourceTile, int destTile)
        {
            Rotate = rotate;
            SourceTile = sourceTile;
            DestTile = destTile;
        }

        public bool IsValid()
        {
            return (DestTile >= 0);
        }

        /// <summary>
        /// Same tiles, and the same rotation when compareRotation is set.
        /// </summary>
        public bool Equals(Move other, bool compareRotation)
        {
            return (SourceTile == other.SourceTile && DestTile == other.DestTile && (!compareRotation || Rotate == other.Rotate));
        }
    }

    public List<Move> Moves = new List<Move>();

    public PuzzleSolution()
    {
    }

    public PuzzleSolution(PuzzleSolution other)
    {
        Moves = new List<Move>(other.Moves);
    }
}
