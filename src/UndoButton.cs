/*
 * Keeps a stack of undo states. One is pushed before each drop and completed after it, and a click
 * pops the newest and queues an UndoEffect to replay it. SetInteractable keeps the button disabled
 * whenever the stack is empty. Reset must run before any drop, since it supplies the board and
 * token manager.
 */
using System.Collections.Generic;

public class UndoButton : BaseButton
{
    public GamePanel GamePanel;

    private Board m_Board;
    private TokenManager m_TokenManager;
    private List<UndoState> m_UndoStack = new List<UndoState>();

    public override void SetInteractable(bool interactable)
    {
        if (m_UndoStack.Count == 0)
        {
            interactable = false;
        }

        base.SetInteractable(interactable);
    }

    public void Reset(Board board, TokenManager tokenManager)
    {
        m_Board = board;
        m_TokenManager = tokenManager;
        m_UndoStack.Clear();
    }

    public void OnTokenRotate()
    {
        for (int j = 0; j < m_UndoStack.Count; ++j)
        {
            // Each state receives its depth from the top: with three entries the oldest gets 3 and
            // the newest 1.
            m_UndoStack[j].OnTokenRotate(m_UndoStack.Count - j);
        }
    }

    public void OnPreDrop(Tile source, Tile dest)
    {
        m_UndoStack.Add(new UndoState(m_Board, m_TokenManager, source, dest));

        if (m_UndoStack.Count == 1)
        {
            SetInteractable(true);
        }
    }

    public void OnPostDrop()
    {
        // Must follow OnPreDrop, since it completes the state pushed there.
        ArrayHelper.Last(m_UndoStack).OnPostDrop(m_Board);
    }

    public void UndoAll()
    {
        // Each pass queues one effect, so undoing everything queues one effect per state, newest
        // first.
        while (m_UndoStack.Count > 0)
        {
            OnClick();
        }
    }

    public override void OnClick()
    {
        if (m_UndoStack.Count == 0)
        {
            return;
        }

        if (GamePanel.IsHighlightUndo())
        {
            GamePanel.SetHighlightUndo(false);
            m_Board.UnlockInput();
        }

        m_Board.GetEffectManager().Queue(new UndoEffect(m_Board, ArrayHelper.Pop(m_UndoStack)));
        if (m_UndoStack.Count == 0)
        {
            SetInteractable(false);
        }
    }

    public void RestoreMissionState()
    {
        UndoState undoState = null;
        while (m_UndoStack.Count > 0)
        {
            // Popping until empty leaves the bottom entry, the state from before the first
            // recorded drop, whose mission state alone is restored.
            undoState = ArrayHelper.Pop(m_UndoStack);
        }

        if (undoState != null)
        {
            undoState.RestoreMissionState();
        }
    }
}
