/// <summary>
/// Replays one undo state on the board. Construction locks input and reports the undo to GameInfo,
/// and activation restores the state. OnUpdate returns true until the state's effects and the
/// active token's undo animation finish, then notifies the game panel, unlocks input and returns
/// false.
/// </summary>
public class UndoEffect : Effect
{
    private UndoState m_UndoState;

    public UndoEffect(Board board, UndoState undoState)
    {
        m_UndoState = undoState;
        board.LockInput();

        GameInfo.Instance.OnUndo();
    }

    public override void OnActivate(Board board, EffectManager effectManager)
    {
        CanvasManager.Instance.GamePanel.OnPreUndo();

        m_UndoState.Restore(board);
    }

    public override bool OnUpdate(Board board, float time)
    {
        if (!m_UndoState.IsFXPlaying() && !board.GetTokenManager().GetActiveToken().GetVisualRune(0).IsUndoAnimationPlaying())
        {
            CanvasManager.Instance.GamePanel.OnPostUndo();

            board.UnlockInput();
            return false;
        }

        return true;
    }
}
