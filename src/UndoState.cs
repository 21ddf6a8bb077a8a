/*
 * Saves the board, the queued tokens and the mission state when a move starts, adds the board
 * after the drop, and puts all of it back on undo. The constructor takes the pre-move snapshot,
 * and OnTokenRotate keeps the token snapshot in step with later rotations. OnPostDrop must run
 * before Restore, because OnFXAnimationEnd reads the post-drop board. Restore first plays reverse
 * line-clear effects when lines were cleared, and the state is put back in OnFXAnimationEnd once
 * the first effect ends. IsFXPlaying reports that waiting period.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Class responsible for storing the state and restoring when an undo is requested
public class UndoState
{
    TokenManager m_TokenManager;

    /// <summary>
    /// Snapshots are matched to tiles and tokens by index, so GetAllTiles and GetToken must return
    /// items in the same order when saving and when restoring.
    /// </summary>
    struct BaseTileInfo
    {
        public RuneType HorizontalRuneType;
        public RuneType VerticalRuneType;
        public bool RunesSwapped;
    };

    BaseTileInfo[] m_PreDropBoard;
    BaseTileInfo[] m_PostDropBoard;
    /// <summary>
    /// Stays null until OnPostDrop runs. Restore treats null or empty as no cleared lines and
    /// restores immediately.
    /// </summary>
    Board.ClearedLineInfo[] m_ClearedLines;
    BaseTileInfo[] m_PreTokens;
    bool m_TokenRotated;

    MissionStatus m_MissionStatus;
    int m_MissionCounter;

    Tile m_Source;
    Tile m_Dest;

    bool m_FXIsPlaying;

    Board m_Board;

    public UndoState(Board board, TokenManager tokenManager, Tile source, Tile dest)
    {
        m_TokenManager = tokenManager;

        m_Source = source;
        m_Dest = dest;

        // Save the board state before the move
        SaveBoardState(board, out m_PreDropBoard);

        // Save the state of the incoming tokens
        m_PreTokens = new BaseTileInfo[tokenManager.GetNumTokens()];

        for (int i = 0; i < tokenManager.GetNumTokens(); i++)
        {
            Token token = tokenManager.GetToken(i);
            m_PreTokens[i].HorizontalRuneType = token.GetRuneType(0);
            m_PreTokens[i].VerticalRuneType = token.GetRuneType(1);
            m_PreTokens[i].RunesSwapped = token.AreRunesSwapped();
        }

        // Only the active token's rotation is recorded. The other tokens keep just their rune
        // types and swapped flag.
        m_TokenRotated = tokenManager.GetActiveToken().IsRotated();

        // Save the current mission state
        m_MissionStatus = GameInfo.Instance.GetMissionStatus();
        m_MissionCounter = GameInfo.Instance.GetMissionCounter();
    }

    /// <summary>
    /// Allocates a new array with one entry per tile, in GetAllTiles order.
    /// </summary>
    static void SaveBoardState(Board board, out BaseTileInfo[] config)
    {
        List<Tile> tiles = board.GetAllTiles();
        config = new BaseTileInfo[tiles.Count];

        for (int i = 0; i < tiles.Count; i++)
        {
            config[i].HorizontalRuneType = tiles[i].GetRuneType(0);
            config[i].VerticalRuneType = tiles[i].GetRuneType(1);
            config[i].RunesSwapped = tiles[i].AreRunesSwapped();
        }
    }

    // Called when a token is rotated
    public void OnTokenRotate(int tokenIndex)
    {
        // A rotation exchanges the two axes, so the saved entry is exchanged the same way and its
        // swapped flag is inverted. Rotating twice returns the entry to its original values.
        RuneType temp = m_PreTokens[tokenIndex].HorizontalRuneType;
        m_PreTokens[tokenIndex].HorizontalRuneType = m_PreTokens[tokenIndex].VerticalRuneType;
        m_PreTokens[tokenIndex].VerticalRuneType = temp;
        m_PreTokens[tokenIndex].RunesSwapped = !m_PreTokens[tokenIndex].RunesSwapped;
    }

    public void OnPostDrop(Board board)
    {
        // Save the post-drop board state
        SaveBoardState(board, out m_PostDropBoard);

        // Keeps an array copy of the last move's cleared lines, which Restore uses to build the
        // reverse effects.
        m_ClearedLines = board.GetLastMove().ToArray();
    }

    public void Restore(Board board)
    {
        // Stored because OnFXAnimationEnd can run later as an animation callback, and it receives
        // no board argument.
        m_Board = board;

        bool hasCleared = m_ClearedLines != null && m_ClearedLines.Length > 0;

        if(hasCleared)
        {
            for(int i = 0; i < m_ClearedLines.Length; i ++)
            {
                Board.ClearedLineInfo info = m_ClearedLines[i];

                LineClearFX lineClearFX = GameObject.Instantiate(board.LineClearFXPrefab).GetComponent<LineClearFX>();
                lineClearFX.Initialize(board, info.m_FXPosition, info.m_RuneType, info.m_Dimension, info.m_Length);
                // Only the first effect gets the end callback, so OnFXAnimationEnd runs once
                // however many lines were cleared. For example, three cleared lines play three
                // effects but restore the state once.
                lineClearFX.PlayUndoAnimation((i == 0) ? new LineClearFX.AnimationEndCallback(OnFXAnimationEnd) : null);
            }

            SoundManager.Instance.OnUndoClearLine();

            m_FXIsPlaying = true;
        }
        else
        {
            OnFXAnimationEnd();
        }
    }

    public void OnFXAnimationEnd()
    {
        m_FXIsPlaying = false;
        SoundManager.Instance.OnUndoMove();

        List<Tile> tiles = m_Board.GetAllTiles();

         // Restore axis
        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            // Restore axis state
            tile.SetRuneType(0, m_PostDropBoard[i].HorizontalRuneType);
            tile.SetRuneType(1, m_PostDropBoard[i].VerticalRuneType);
        }

        // Need to update the connectors visual now
        m_Board.UpdateConnectorsVisual();

         // Restore tiles
        for (int i = 0; i < tiles.Count; i++)
        {
            Tile tile = tiles[i];

            // Restore tile state
            tile.SetRuneType(0, m_PreDropBoard[i].HorizontalRuneType);
            tile.SetRuneType(1, m_PreDropBoard[i].VerticalRuneType);

            // SwapRunes is called only when the saved and current flags differ, so the tile ends
            // with the saved flag.
            if (m_PreDropBoard[i].RunesSwapped != tile.AreRunesSwapped())
            {
                tile.SwapRunes();
            }
        }

        RestoreMissionState();

        for (int i = 0; i < m_TokenManager.GetNumTokens(); i++)
        {
            // Forces each queued token back to its saved rune pair, then matches its swapped flag
            // the same way as the tiles.
            m_TokenManager.SetForcedToken(i, m_PreTokens[i].HorizontalRuneType, m_PreTokens[i].VerticalRuneType);

            if (m_PreTokens[i].RunesSwapped != m_TokenManager.GetToken(i).AreRunesSwapped())
            {
                m_TokenManager.GetToken(i).SwapRunes();
            }
        }

        // Forcing the top token so if restore while on the slot the token does not appear unrotated
        m_TokenManager.GetActiveToken().SetRotated(m_TokenRotated);

        m_TokenManager.OnUndo();

        Token activeToken = m_TokenManager.GetActiveToken();

        // With a source tile, the source is moved back toward the destination and the active token
        // toward the source. Otherwise the active token is placed back at the destination.
        if (m_Source)
        {
            SoundManager.Instance.OnUndoDrop();
            m_Source.SetUndoPosition(m_Dest);
            activeToken.SetUndoPosition(m_Source);
        }
        else
        {
            activeToken.SetUndoPosition(m_Dest);
        }
    }

    public bool IsFXPlaying()
    {
        return m_FXIsPlaying;
    }

    public void RestoreMissionState()
    {
        MissionInfo currentMission = GameInfo.Instance.GetCurrentMission();

        // Status and counter are restored only when a current mission exists and allows undo.
        // Otherwise they keep their present values.
        if (currentMission != null && currentMission.IsUndoable())
        {
            GameInfo.Instance.SetMissionStatus(m_MissionStatus);
            GameInfo.Instance.SetMissionCounter(m_MissionCounter);
        }
    }
}
