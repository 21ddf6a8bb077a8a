using UnityEngine;


/// <summary>
/// Effect that is used when a line is clearing.
/// </summary>
[ExecuteInEditMode]
public class LineClearFX : BaseFX
{
	public RoundedCornersRect RoundedRect;		// RoundedCornersRect that scales to the Scale dimensions when the animation is playing.
	public Vector2 Scale = Vector2.one;			// Scale of the RoundedCornersRect.
	private bool m_HighlightFinished;			// Set when the highlight has finished.
	private AnimationEndCallback m_AnimationEndCallback;
	private bool m_SkipUpdate;
	
	public delegate void AnimationEndCallback();
	
	/// <summary>
	/// Sets the fx up in the provided board at the given position, with the provided line type and dimension.
	/// </summary>
	public void Initialize(Board board, Vector2 boardSpacePosition, RuneType runeType, int dimension, int numRunes)
	{
		// Parented to the board first so boardSpacePosition is taken in board space, then moved to
		// the board's parent while keeping its world placement.
		RectTransform transform = (RectTransform)this.transform;
		transform.SetParent(board.transform, false);
		transform.localPosition = boardSpacePosition;
		transform.SetParent(board.transform.parent, true);

		// 100 units per rune less a 10 unit gap. Example: 3 runes give a width of 290.
		transform.sizeDelta = new Vector2(100 * numRunes - 10, transform.sizeDelta.y);
		if (dimension == 1)
			transform.eulerAngles = new Vector3(0, 0, 90);

		// Set colors
		if (runeType != RuneType.None)
			RoundedRect.SetSkinColor((SkinColor)((int)SkinColor.RuneColor1 + ((int)runeType - 1)));
	}

	/// <summary>
	/// Callback from the animation for end of highlight.
	/// </summary>
	public void OnHighlightEnd()
	{
		m_HighlightFinished = true;
	}

	/// <summary>
	/// Check to see if the highlight has finished.
	/// </summary>
	public bool IsHighlightFinished()
	{
		return m_HighlightFinished;
	}
	
	public void PlayClearAnimation()
	{
		GetComponent<Animator>().Play("Clear");
	}

	public void PlayUndoAnimation(AnimationEndCallback animationEndCallback)
	{
		GetComponent<Animator>().Play("Undo");
		m_AnimationEndCallback = animationEndCallback;
		// Scale is zeroed on the next LateUpdate, so the undo starts from the collapsed size.
		m_SkipUpdate = true;
	}

	protected override void OnAnimationEndInternal()
	{
		if (m_AnimationEndCallback != null)
			m_AnimationEndCallback();
		base.OnAnimationEndInternal();
	}
	
	public void LateUpdate()
	{
		if (m_SkipUpdate)
		{
			this.Scale = Vector2.zero;
			m_SkipUpdate = false;
		}

		RectTransform transform = (RectTransform)this.transform;
		// Scale 1 gives a size delta of zero, meaning the same size as the parent; Scale 0 pulls
		// the rect inward by the full parent size.
		RoundedRect.rectTransform.sizeDelta = new Vector2((Scale.x - 1f) * transform.sizeDelta.x, (Scale.y - 1f) * transform.sizeDelta.y);
	}
}
