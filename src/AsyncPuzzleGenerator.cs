/*
 * Generates one random puzzle on a background thread that the constructor starts, then hands the
 * result to the callback on that same thread. The worker seeds System.Random with the puzzle
 * index, so the difficulty, board shape and mirroring depend only on the settings and that index.
 * It picks a weighted board shape, mirrors it at random on each axis, and then retries the
 * generator until it yields a puzzle or Cancel is called. Cancel and the final delivery lock the
 * same thread object, so once Cancel returns, the callback has either finished or will not run.
 */
using UnityEngine;
using System;
using System.Threading;
public class AsyncPuzzleGenerator
{
    public delegate void Callback(PuzzleInfo puzzleInfo);

    RandomPuzzleSettings m_Settings;
    Callback m_Callback;
    Thread m_Thread;
    int m_PuzzleIndex;
    /// <summary>
    /// Volatile so that the worker's retry loop sees a cancel set from another thread.
    /// </summary>
    volatile bool m_Cancelled;

    public AsyncPuzzleGenerator(RandomPuzzleSettings settings, int puzzleIndex, Callback callback)
    {
        m_Settings = settings;
        m_Callback = callback;
        m_PuzzleIndex = puzzleIndex;
        m_Thread = new Thread(ThreadRun);
        m_Thread.Start();
    }

    public void Cancel()
    {
        if (m_Cancelled)
            return;
        lock (m_Thread)
        {
            m_Cancelled = true;
        }
    }

    void ThreadRun()
    {
        System.Random random = new System.Random(m_PuzzleIndex);
        PuzzleDifficulty difficulty = m_Settings.GetDifficulty(random, m_PuzzleIndex);
        
        RandomPuzzleSettings.DifficultySettings difficultySettings =
            m_Settings.Settings[(int)difficulty];
        
        bool[] boardShape = GetRandomBoardShape(random);
        bool mirroredX, mirroredY;
        boardShape = RandomlyTransform(random, boardShape, out mirroredX, out mirroredY);

        PuzzleInfo puzzleInfo = null;
        // A null result means this attempt produced no puzzle; the loop draws again from the same
        // random stream until it gets one or is cancelled.
        while (puzzleInfo == null && !m_Cancelled)
        {
            puzzleInfo = PuzzleGenerator.Generate(random, boardShape, RandomPuzzleSettings.MIN_TOKENS, RandomPuzzleSettings.MAX_TOKENS, 
                                                  difficultySettings.MinSolutions, difficultySettings.MaxSolutions,
                                                  RandomPuzzleSettings.MAX_COLORS, difficultySettings.DragProbability);
        }
        
        // The check runs under the same lock as Cancel. A cancel that lands first suppresses the
        // callback, and one that arrives later waits until the callback returns.
        lock (m_Thread)
        {
            if (!m_Cancelled)
            {
                // Mirroring on exactly one axis flips the board's handedness, so SwitchCorners is
                // true when the flags differ; mirroring both axes is a 180 degree turn and leaves
                // it false.
                puzzleInfo.SwitchCorners = mirroredX != mirroredY;
                m_Callback(puzzleInfo);
            }
        }
        // Marks the generator finished, so a later Cancel returns early without locking.
        m_Cancelled = true;
    }

    /// <summary>
    /// Weighted pick: with weights 1 and 3, a draw of 0 picks the first shape and a draw of 1 to 3
    /// picks the second. If the weights sum to zero, the draw is 0, no shape matches, and the last
    /// shape is returned.
    /// </summary>
    bool[] GetRandomBoardShape(System.Random random)
    {
        int totalWeight = 0;
        for(int i = 0; i < m_Settings.BoardShapes.Count; ++i)
            totalWeight += m_Settings.BoardShapes[i].Weight;
        int randomSelect = random.Next(0, totalWeight);
        totalWeight = 0;
        for (int i = 0; i < m_Settings.BoardShapes.Count; ++i)
        {
            totalWeight += m_Settings.BoardShapes[i].Weight;
            if (randomSelect < totalWeight)
                return m_Settings.BoardShapes[i].Shape;
        }

        return m_Settings.BoardShapes[m_Settings.BoardShapes.Count - 1].Shape;
    }

    /// <summary>
    /// Each output tile reads from its mirrored source tile; with mirrorX on a board of size N,
    /// output x=0 takes source x=N-1. Each flag is a separate 50 percent draw.
    /// </summary>
    bool[] RandomlyTransform(System.Random random, bool[] originalShape, out bool mirrorX, out bool mirrorY)
    {
        bool[] newShape = new bool[originalShape.Length];
        mirrorX = random.Next(0, 2) == 0;
        mirrorY = random.Next(0, 2) == 0;
        for (int startY = 0; startY < Board.BOARD_SIZE; ++startY)
        {
            for (int startX = 0; startX < Board.BOARD_SIZE; ++startX)
            {
                int endX = startX;
                int endY = startY;

                if (mirrorX)
                    endX = Board.BOARD_SIZE - endX - 1;
                if (mirrorY)
                    endY = Board.BOARD_SIZE - endY - 1;

                newShape[PuzzleAnalyser.GetTileIndex(startX, startY)] =
                    originalShape[PuzzleAnalyser.GetTileIndex(endX, endY)];
            }
        }

        return newShape;
    }
}
