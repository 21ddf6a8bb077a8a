/*
 * Holds a board tile's two runes, one per dimension, and passes type, flip, hover, position and
 * rotation calls on to them, mostly by looping over both. Which rune draws in front is kept only
 * in the runes' transform sibling order: AreRunesSwapped reads that order and SwapRunes inverts
 * it. A layer change is wrapped by two calls that must come in this order: OnPreLayerChanged for
 * the dimension 0 rune records the order, then OnPostLayerChanged for the dimension 1 rune
 * restores it. CopyFrom uses the same check to carry the order over from another tile.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

public class BaseTile : MonoBehaviour
{
	public const int NUM_DIMENSIONS = 2;

	protected Board m_Board;
	private bool m_IsHovering;

	/// <summary>
	/// OnPreLayerChanged records this order and OnPostLayerChanged uses it; it is never cleared, so
	/// a post call without a fresh pre call reuses the last value.
	/// </summary>
	private bool m_RunesSwapped;

	/// <summary>
	/// Both slots start null and every method indexes them directly, so they must be assigned
	/// before any call.
	/// </summary>
	protected Rune[] m_Runes = new Rune[NUM_DIMENSIONS];
	
	//--------------------------------------------------------------------------------
	public RuneType GetRuneType(int dimension)
	{
		return m_Runes[dimension].GetRuneType();
	}

	//--------------------------------------------------------------------------------
	public RuneType GetFlipRuneType(int dimension)
	{
		return m_Runes[dimension].GetFlipRuneType();
	}

	//--------------------------------------------------------------------------------
	public void SetRuneType(int dimension, RuneType runeType)
	{
		m_Runes[dimension].SetRuneType(runeType);
	}

	//--------------------------------------------------------------------------------
	public void Flip(int dimension, RuneType runeType, float delay)
	{
		m_Runes[dimension].Flip(runeType, delay);
	}
	
	//--------------------------------------------------------------------------------
	public bool IsHovering()
	{
		return m_IsHovering;
	}

	//--------------------------------------------------------------------------------
	public void StartHover(Vector2 initialPosition)
	{
		m_IsHovering = true;
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].StartHover(initialPosition);
	}

	//--------------------------------------------------------------------------------
	public void Hover(Tile tile)
	{
		m_IsHovering = true;
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].Hover(tile);
	}

	//--------------------------------------------------------------------------------
	public void Hover(Vector2 position)
	{
		m_IsHovering = true;
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].Hover(position);
	}

	//--------------------------------------------------------------------------------
	public void EndHover()
	{
		m_IsHovering = false;
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].EndHover();
	}

	//--------------------------------------------------------------------------------
	public bool AreRunesSwapped()
	{
		// A tile missing either rune counts as not swapped, whatever the sibling order.
		if (m_Runes[0].GetRuneType() == RuneType.None || m_Runes[1].GetRuneType() == RuneType.None)
			return false;

		// returns true if rune 0 is in front (has higher sibling index)
		return m_Runes[0].transform.GetSiblingIndex() > m_Runes[1].transform.GetSiblingIndex();
	}

	//--------------------------------------------------------------------------------
	public void SwapRunes()
	{
		// Moving rune 0 to rune 1's index shifts rune 1 by one, so the order flips either way when
		// they share a parent: indices 3 and 4 become 4 and 3, and 4 and 3 become 3 and 4.
		m_Runes[0].transform.SetSiblingIndex(m_Runes[1].transform.GetSiblingIndex());
	}

	//--------------------------------------------------------------------------------
	public void OnPreLayerChanged(Rune rune)
	{
		if (rune.GetDimension() == 0)
			m_RunesSwapped = AreRunesSwapped();
	}

	//--------------------------------------------------------------------------------
	public void OnPostLayerChanged(Rune rune)
	{
		// Only the dimension 1 notification restores the order, so it must follow the dimension 0
		// pre call for the same change.
		if (m_RunesSwapped && rune.GetDimension() == 1)
			SwapRunes();
	}

	//--------------------------------------------------------------------------------
	public void SetCurrentPositionAsTargetPosition()
	{
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].SetCurrentPositionAsTargetPosition();
	}

	//--------------------------------------------------------------------------------
	public void SetUndoPosition(Tile tile)
	{
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].SetUndoPosition(tile);
	}
	
	//--------------------------------------------------------------------------------
	public virtual float GetShadowLength(float baseLength)
	{
		// Base tiles keep the given length; subclasses may override it.
		return baseLength;
	}

	//--------------------------------------------------------------------------------
	public bool HasRune(int dimension)
	{
		return m_Runes[dimension].GetRuneType() != RuneType.None;
	}
	
	//--------------------------------------------------------------------------------
	public void RemoveAllRunes()
	{
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			SetRuneType(i, RuneType.None);
	}

	//--------------------------------------------------------------------------------
	public Rune GetVisualRune(int dimension)
	{
		return m_Runes[dimension];
	}
	
	//--------------------------------------------------------------------------------
	public void CopyFrom(BaseTile source)
	{
		// The source's order is read before copying, and this tile is flipped only if its order
		// then differs; an empty rune on either side makes the check read false.
		bool putRuneZeroOnTop = source.AreRunesSwapped();
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].CopyFrom(source.m_Runes[i]);
		if (putRuneZeroOnTop != AreRunesSwapped())
			SwapRunes();
	}
	
	//--------------------------------------------------------------------------------
	public void SetRotationAngle(float immediate, float target)
	{
		for (int i = 0; i < NUM_DIMENSIONS; ++i)
			m_Runes[i].SetRotationAngle(immediate, target);
	}

	//--------------------------------------------------------------------------------
	public float GetRotationAngle()
	{
		// Only rune 0 is read; SetRotationAngle gives both runes the same values, so they agree
		// after it.
		return m_Runes[0].GetRotationAngle();
	}
	
	//--------------------------------------------------------------------------------
	protected bool IsInputValid(PointerEventData data)
	{
		// && binds before ||, so this accepts the left mouse button (Unity gives mouse pointers
		// negative ids) or the first touch with id 0, and rejects other buttons and touches.
		return data.pointerId < 0 && data.button == PointerEventData.InputButton.Left || data.pointerId == 0;
	}
}
