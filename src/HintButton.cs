using UnityEngine;
using UnityEngine.UI;


public class HintButton : BaseButton
{
	public HintAdButton HintAdButton;
	public HintPanel HintPanel;
	public GamePanel GamePanel;
	public Board Board;
	public UndoButton UndoButton;

	public override void OnClick()
	{
		HintPanel.Open();
	}

	public void OnUseHint()
	{
		// All moves are undone before the hint is applied to the board.
		UndoButton.UndoAll();

		// The counter rises before the panel closes, which sets the button's interactable state
		// from it, and before the puzzle manager applies the hint.
		GameInfo.Instance.SetActivatedHints(GameInfo.Instance.GetActivatedHints() + 1);

		HintPanel.Close();

		PuzzleManager puzzleManager = GamePanel.GetPuzzleManager();

		GameInfo.Instance.OnUseHint();

		puzzleManager.OnUseHint(Board);
	}

	public void OnNextPuzzle(Board board)
	{
		GameInfo.Instance.SetActivatedHints(0);
	}

	public override void SetInteractable(bool interactable)
	{
		PuzzleInfo puzzleInfo = GetPuzzleInfo();
		if (puzzleInfo != null)
		{
			// Forced off unless the puzzle is in Manual mode and hints remain: with 3 tokens and 3
			// used, it stays disabled.
			if (puzzleInfo.HintMode != HintMode.Manual || GameInfo.Instance.GetActivatedHints() >= puzzleInfo.Tokens.Count)
			{
				interactable = false;
			}
		}

		base.SetInteractable(interactable);
	}

	private PuzzleInfo GetPuzzleInfo()
	{
		return GamePanel.GetPuzzleManager().GetPuzzleInfo();
	}
}
