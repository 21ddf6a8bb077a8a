/*
 * Draws a board or token rune as a UI rect and is updated each frame through UpdateManager, with
 * which it registers in Awake. Its shown position is m_CurrentPosition plus a small hover offset;
 * m_CurrentPosition eases toward m_TargetPosition, or follows a curve back to its slot during an
 * undo. Hovering and undoing move it into the board's drag layer and back, and its position is
 * recomputed after each move so it doesn't jump. It owns three shadow objects created in
 * Initialize and destroyed with it. A flip narrows the rect along one axis and changes the rune
 * type at the midpoint.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ExecuteInEditMode]
public class Rune : MonoBehaviour, ICanvasRaycastFilter
{
	public RoundedCornersRect RoundedRect;

	public const float SNAP_DISTANCE = 1f;

	/// <summary>
	/// Flip timer units per second, so a flip lasts 1/3 second after its delay.
	/// </summary>
	private const float FLIP_SPEED = 3f;
	/// <summary>
	/// Vertical distance, in board units, between the pointer and a dragged rune.
	/// </summary>
	private const float HOVER_OFFSET = 40f;

	private Board m_Board;
	private BaseTile m_BaseTile;
	private int m_Dimension;
	/// <summary>
	/// Starts one below None so the SetRuneType(None) in Initialize isn't skipped by the equality
	/// check and RoundedRect gets disabled.
	/// </summary>
	private RuneType m_RuneType = RuneType.None - 1;
	private bool m_CannotDropFeedback;
	private Vector2 m_InitialPosition;
	private Vector2 m_TargetPosition;
	private Vector2 m_CurrentPosition;
	private Vector2 m_HoverOffset;
	private bool m_HoveringTile;
	private bool m_Hovering;
	private bool m_ClearPending;
	private RuneShadow m_DropShadow;
	private RuneLongShadow m_LongShadow;
	private RuneLongShadow m_TileShadow;
    private float m_HoveringAmount;
	private Vector2 m_CurrentHoveringOffset;
    private float m_RotationAngle;
    private float m_TargetRotationAngle;
	private bool m_UseDragLayer;
	/// <summary>
	/// Time the undo animation began, or -1 when none is running; checks test for &gt; 0.
	/// </summary>
	private float m_UndoTimeStart = -1f;
	private Vector2 m_InitialUndoPosition;
	private RectTransform m_Layer;
	/// <summary>
	/// Counts down from 1 plus the scaled delay; the flip is visible while it runs from 1 to 0.
	/// </summary>
	private float m_FlipTimer;
	private RuneType m_FlipRuneType;

	private void Awake()
	{
        UpdateManager.Instance.RegisterRune(this);
	}
	
	private void OnEnable()
	{
		RectTransform rt = transform as RectTransform;
		// Reapplies the stored position and shadow when the object is enabled again.
		rt.anchoredPosition = m_CurrentPosition + m_CurrentHoveringOffset;

        if (m_DropShadow != null)
        {
            m_DropShadow.UpdateShadow(m_CurrentPosition, GetRelativeHoveringHeight());
        }
	}

	public void Initialize(Board board, int dimension, BaseTile baseTile, Vector2 initialPosition, RectTransform layer)
	{
		m_Board = board;
		m_BaseTile = baseTile;
		m_Dimension = dimension;
		m_CurrentPosition = m_InitialPosition = m_TargetPosition = initialPosition;
		m_Layer = layer;

		// Parented without keeping world position, so the anchored position below is in layer
		// space.
		transform.SetParent(m_Layer, false);
		RectTransform rt = transform as RectTransform;
		rt.anchoredPosition = m_CurrentPosition + m_CurrentHoveringOffset;

		SetRuneType(RuneType.None);

		m_DropShadow = Instantiate(GameData.Instance.RuneSharedData.RuneDropShadowPrefab).GetComponent<RuneShadow>();
		m_DropShadow.Initialize(m_Board, this);
		m_DropShadow.MoveToLayer(m_Layer);

		m_LongShadow = Instantiate(GameData.Instance.RuneSharedData.RuneLongShadowPrefab).GetComponent<RuneLongShadow>();
		m_LongShadow.Initialize (m_Board, this, CanvasManager.Instance.ShadowsLayer);

		m_TileShadow = Instantiate(GameData.Instance.RuneSharedData.RuneTileShadowPrefab).GetComponent<RuneLongShadow>();
		m_TileShadow.Initialize (m_Board, this, m_Layer);
		m_TileShadow.MoveToLayer(m_Layer);
	}

	private void OnDestroy()
	{
		UpdateManager.Instance.UnregisterRune(this);

		if (m_DropShadow != null)
		{
			Destroy(m_DropShadow.gameObject);
		}

		if (m_LongShadow != null)
		{
			Destroy(m_LongShadow.gameObject);
		}

		if (m_TileShadow != null)
		{
			Destroy(m_TileShadow.gameObject);
		}
	}

	public void SetClearPending()
	{
		m_ClearPending = true;
	}

    public bool IsHovering()
	{
		// During an undo the rune counts as hovering for the first 0.8 of the scaled undo time, or
		// for the whole animation if it belongs to a token.
		return m_Hovering || (m_UndoTimeStart > 0f && (GetUndoAnimationTime() < 0.8f || m_BaseTile is Token));
	}

	public bool IsUndoAnimationPlaying()
	{
		return m_UndoTimeStart > 0f && GetUndoAnimationTime() < 0.8f;
	}

	private void SetUseDragLayer(bool useDragLayer)
	{
		if (useDragLayer != m_UseDragLayer)
		{
			// The base tile's hooks bracket the layer change.
			m_BaseTile.OnPreLayerChanged(this);
			m_UseDragLayer = useDragLayer;

			if (useDragLayer)
			{
				m_DropShadow.MoveToLayer(m_Board.DragShadowLayer);
				m_TileShadow.MoveToLayer(m_Board.DragShadowLayer);
				// World position is kept on reparenting, then m_CurrentPosition is read back from
				// the new anchored position minus the hover offset so the rune stays in place.
				transform.SetParent(m_Board.DragLayer, true);
			}
			else
			{
				m_DropShadow.MoveToLayer(m_Layer);
				m_TileShadow.MoveToLayer(m_Layer);
				transform.SetParent(m_Layer, true);
			}

			transform.localScale = Vector3.one;

			m_CurrentPosition = (transform as RectTransform).anchoredPosition - m_CurrentHoveringOffset;

			m_BaseTile.OnPostLayerChanged(this);
		}
	}

    public bool IsHoveringTile()
	{
		return m_HoveringTile;
	}

	public void StartHover(Vector2 initialPosition)
	{
		m_HoveringTile = false;
		m_Hovering = true;

		SetUseDragLayer(true);

		RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Board.transform as RectTransform, initialPosition, null, out m_HoverOffset);
		m_HoverOffset = new Vector2(0f, -HOVER_OFFSET);

		m_TargetPosition = m_CurrentPosition;
	}

	public void Hover(Tile tile)
	{
		m_HoveringTile = true;
		m_Hovering = true;

		SetUseDragLayer(true);

		m_TargetPosition = UIUtils.TileSpace2BoardSpace(tile);
	}

	public void Hover(Vector2 position)
	{
		m_HoveringTile = false;
		m_Hovering = true;

		SetUseDragLayer(true);

		// Converts the screen point into the board's local space.
		RectTransformUtility.ScreenPointToLocalPointInRectangle(m_Board.transform as RectTransform, position, null, out m_TargetPosition);

		// With m_HoverOffset at (0, -40), the target sits 40 units above the pointer.
		m_TargetPosition -= m_HoverOffset;
	}

	public void EndHover()
	{
		m_HoveringTile = false;
		m_Hovering = false;

		SetUseDragLayer(false);

		// On release the rune heads back to its initial slot.
		m_TargetPosition = m_InitialPosition;
	}

	public void SetCurrentPositionAsTargetPosition()
	{
		m_CurrentPosition = m_TargetPosition;
	}

	public void SetUndoPosition(Tile tile)
	{
		SetUseDragLayer(true);

		m_CurrentPosition = UIUtils.TileSpace2BoardSpace(tile);
		(transform as RectTransform).anchoredPosition = m_CurrentPosition;

		// The slot position is moved from the rune's own layer into drag-layer space, since the
		// undo animation runs in the drag layer.
		Vector3 slotPositionInDragLayer = m_Layer.TransformPoint(m_InitialPosition.x, m_InitialPosition.y, 0f);
		slotPositionInDragLayer = m_Board.DragLayer.InverseTransformPoint(slotPositionInDragLayer);
		m_TargetPosition = slotPositionInDragLayer;

		// Starts the undo animation that UpdatePosition plays.
		m_UndoTimeStart = Time.time;
		m_InitialUndoPosition = m_CurrentPosition;

		m_HoveringAmount = 0f;
		m_DropShadow.UpdateShadow((transform as RectTransform).anchoredPosition, GetRelativeHoveringHeight());
	}

	public float GetRelativeHoveringHeight()
	{
		// The sine is mapped to 0..1, then to 0.7..1, then scaled by the hovering amount: at
		// amount 1 the height bobs between 0.7 and 1, and at 0 it is 0.
		float hoveringHeight = Mathf.Sin(Time.time * 4f) * 0.5f + 0.5f;
		hoveringHeight = hoveringHeight * 0.3f + 0.7f;
		hoveringHeight *= m_HoveringAmount;
		return hoveringHeight;
	}

	public float GetShadowLength()
	{
		float factor = m_HoveringAmount;
		// Ease-out: an amount of 0.5 gives 0.75.
		factor = 1f - Mathf.Pow(1f - factor, 2f);
		return m_BaseTile.GetShadowLength(factor);
	}

	private Vector2 GetHoveringOffset()
	{
		// At full height the rune sits 5 units left and 5 up.
		return new Vector2(-5f, 5f) * GetRelativeHoveringHeight();
	}

	public void SetRotationAngle(float immediate, float target)
	{
        m_RotationAngle = immediate;
        transform.localEulerAngles = new Vector3(0f, 0f, m_RotationAngle);
        m_TargetRotationAngle = target;
	}

    public float GetRotationAngle()
    {
        return m_RotationAngle;
    }

    public void SetHoveringAmount(float hoveringAmount)
	{
		m_HoveringAmount = hoveringAmount;
	}

	public void UpdateHoveringImmediate()
	{
		m_CurrentHoveringOffset = GetHoveringOffset();

		// Runes that can't move keep their current anchored place.
		if (CanMoveRune())
		{
			RectTransform rt = transform as RectTransform;
			rt.anchoredPosition = m_CurrentPosition + m_CurrentHoveringOffset;
		}

		m_DropShadow.UpdateShadow((transform as RectTransform).anchoredPosition, GetRelativeHoveringHeight());
	}

	public float GetHoveringAmount()
	{
		return m_HoveringAmount;
	}

	public int GetDimension()
	{
		return m_Dimension;
	}

	public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
	{
		// Always false, so raycasts skip the rune and pointer events reach what lies under it.
		return false;
	}

	public BaseTile GetBaseTile()
	{
		return m_BaseTile;
	}

	public void SetRuneType(RuneType runeType)
	{
		// The pending-clear flag is reset even when the type is unchanged.
		m_ClearPending = false;
		if (runeType == m_RuneType)
		{
			return;
		}

		m_RuneType = runeType;

		if (runeType != RuneType.None)
		{
			RoundedRect.enabled = true;
			RoundedRect.SetRuneType(m_RuneType);
		}
		else
		{
			RoundedRect.enabled = false;
		}
	}

	public void Flip(RuneType runeType, float delay)
	{
		// Example: a delay of 0.2 gives a timer of 1.6, which takes 0.2 seconds to fall to 1
		// before the flip shows.
		m_FlipTimer = 1f + delay * FLIP_SPEED;
		m_FlipRuneType = runeType;
	}

	public RuneType GetFlipRuneType()
	{
		// During a flip the incoming type is reported, so callers see what the rune is becoming.
		if (m_FlipTimer > 0f)
		{
			return m_FlipRuneType;
		}
		else
		{
			return m_RuneType;
		}
	}

	public void CopyFrom(Rune source)
	{
		SetRuneType(source.GetRuneType());
	}

	public void SwapWith(Rune other)
	{
		RuneType otherRuneType = other.GetRuneType();
		other.SetRuneType(m_RuneType);
		SetRuneType(otherRuneType);
	}

	public RuneType GetRuneType()
	{
		return m_RuneType;
	}

	public bool IsClearPending()
	{
		return m_ClearPending;
	}

	public bool CanMoveRune()
	{
		// Token runes always move; other runes only while they hold a rune.
		return m_BaseTile is Token || m_RuneType != RuneType.None;
	}

	public void SetCannotDropFeedback(bool enable)
	{
		m_CannotDropFeedback = enable;
	}

	public bool IsCannotDropFeedback()
	{
		return m_CannotDropFeedback;
	}

	public void OnUpdate()
	{
		// The flip runs before the visibility check, so a hidden rune can still flip into view.
		UpdateFlip();

		// With neither the rect nor its shadow shown, movement and shadow updates are skipped.
		if (!RoundedRect.enabled && !m_DropShadow.ShadowImage.enabled)
		{
			return;
		}

		UpdatePosition();

		// Outside an undo, a token's hovering amount is left as set through SetHoveringAmount.
		if (!(m_BaseTile is Token) || m_UndoTimeStart > 0f)
		{
			// The factor is the share of the current amount kept each frame, so the amount eases
			// toward 1 or 0.
			m_HoveringAmount = Mathf.Lerp(IsHovering() ? 1f : 0f, m_HoveringAmount, TimeHelper.FrameIndependentMulFactor(0.6f));
		}

		m_CurrentHoveringOffset = GetHoveringOffset();

		if (CanMoveRune())
		{
			RectTransform rt = transform as RectTransform;
			rt.anchoredPosition = m_CurrentPosition + m_CurrentHoveringOffset;
		}
		else
		{
			RectTransform rt = transform as RectTransform;
			// Empty non-token runes are pinned to their slot with no hover offset.
			rt.anchoredPosition = m_InitialPosition;
		}

        if (m_RotationAngle != m_TargetRotationAngle)
        {
            m_RotationAngle = Mathf.Lerp(m_TargetRotationAngle, m_RotationAngle, TimeHelper.FrameIndependentMulFactor(0.75f));
			// Snaps within 1 degree so the easing ends.
			if (Mathf.Abs(m_RotationAngle - m_TargetRotationAngle) < 1f)
			{
				m_RotationAngle = m_TargetRotationAngle;
			}
            transform.localEulerAngles = new Vector3(0f, 0f, m_RotationAngle);
        }

		if (m_CannotDropFeedback)
		{
			// Horizontal shake whose amplitude scales with the board's remaining feedback time.
			transform.localPosition += new Vector3(Mathf.Sin(Time.time * 30f) * 15f * m_Board.GetCannotDropFeedbackRemainingTime (), 0f, 0f);
		}

		m_DropShadow.UpdateShadow((transform as RectTransform).anchoredPosition, GetRelativeHoveringHeight());
	}

	private static float EvaluateCurve(float position)
	{
		return GameData.Instance.SmoothCurve.Evaluate(position);
	}

	public float GetUndoAnimationTime()
	{
		// Scaled so the animation time reaches 1 after 0.625 seconds.
		return (Time.time - m_UndoTimeStart) * 1.6f;
	}

	private void UpdatePosition()
	{
		if (m_UndoTimeStart > 0f)
		{
			float time = GetUndoAnimationTime();

			if (time < 1f)
			{
				m_CurrentPosition.x = Mathf.Lerp(m_InitialUndoPosition.x, m_TargetPosition.x, EvaluateCurve(time));
				// The y axis moves along the curve 1.2 times faster than x.
				m_CurrentPosition.y = Mathf.Lerp(m_InitialUndoPosition.y, m_TargetPosition.y, EvaluateCurve(time * 1.2f));
			}
			else
			{
				// When the undo ends the rune returns to its own layer and rests at its slot.
				SetUseDragLayer(false);
				m_CurrentPosition = m_TargetPosition = m_InitialPosition;
				m_UndoTimeStart = -1f;
			}
		}
		else
		{
			m_CurrentPosition = Vector2.Lerp(m_TargetPosition, m_CurrentPosition, TimeHelper.FrameIndependentMulFactor(0.8f));

			// Snaps once within 1 unit of the target.
			if ((m_CurrentPosition - m_TargetPosition).sqrMagnitude < 1f)
			{
				m_CurrentPosition = m_TargetPosition;
			}
		}
	}

	private void UpdateFlip()
	{
		if (m_FlipTimer > 0f)
		{
			float previousFlipTimer = m_FlipTimer;
			m_FlipTimer -= Time.deltaTime * FLIP_SPEED;

			// Above 1 the flip is still in its delay.
			if (m_FlipTimer > 1f)
			{
				return;
			}

			// |cos(timer·π)| is 1 at timer 1, 0 at 0.5 and 1 again at 0, so the rect narrows to
			// nothing and widens back.
			float percent = Mathf.Abs(Mathf.Cos(m_FlipTimer * 3.14159f));
			var rt = transform as RectTransform;
			// Dimension 1 flips along the height, other dimensions along the width.
			if (m_Dimension == 1)
			{
				rt.sizeDelta = new Vector2(33f, 90f * percent);
			}
			else
			{
				rt.sizeDelta = new Vector2(90f * percent, 33f);
			}
			RoundedRect.GlobalRoundedness = Mathf.Lerp(1f, 0.3f, percent);

			// The type changes as the timer crosses 0.5, when the rect has no width.
			if (previousFlipTimer > 0.5f && m_FlipTimer <= 0.5f)
			{
				SetRuneType(m_FlipRuneType);
			}
			if (m_FlipTimer <= 0f)
			{
				// The final size and roundness are set exactly once the flip ends.
				if (m_Dimension == 1)
				{
					rt.sizeDelta = new Vector2(33f, 90f);
				}
				else
				{
					rt.sizeDelta = new Vector2(90f, 33f);
				}
				RoundedRect.GlobalRoundedness = 0.3f;
			}
		}
	}
}
