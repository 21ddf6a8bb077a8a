/*
 * Pages horizontally through the active children of SlidingPanel, each one screen wide, with one
 * indicator dot per page. Dragging offsets the panel by the pointer movement, damped past the
 * first and last page. On release, the page changes if the drag passed half a page or was fast
 * enough. Update then eases the panel toward the current page's position. Refresh, reached through
 * Initialize, must run before any drag or page change, because it creates the indicator array
 * those methods index.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Panel that can slide between pages.
/// </summary>
public class HorizontalSlidePanel : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
	public GameObject        PageIndicatorPrefab;
	public Transform         PageIndicators;
	public RectTransform     SlidingPanel;

	public int               InitialPanel;
    public SkinColor         EnabledDotColor;
    public SkinColor         DisabledDotColor;

    public bool              FadeInactivePages;
    public float             AnimationSpeed    = 0.85f;
	public float             DragSmoothing     = 0.7f;
	public float             PageFlipVelocity  = 10.0f;

	/// <summary>
	/// Raised whenever the page is set or changed by a drag, including during Refresh through
	/// SetCurrentPanelImmediate.
	/// </summary>
	public PageChangedEvent  OnPageChange      = new PageChangedEvent();

	[Serializable]
	public class PageChangedEvent : UnityEvent {}

	private SkinnedImage[]   m_PageIndicators;
	private int              m_NumActiveChildren;
	/// <summary>
	/// Negative screen width: page n sits at anchored x = n * m_SlideDistance; on a 1080-wide
	/// screen, page 2 sits at -2160.
	/// </summary>
	private float            m_SlideDistance;
	private float            m_SmoothedVelocity;
	private bool             m_IsDragging;
	private int              m_CurrentPanel;
	/// <summary>
	/// Raw drag total in panel units; m_SmoothedDragOffset trails it and is what Update displays.
	/// </summary>
	private float            m_DragOffset;
	private float            m_SmoothedDragOffset;

	public void Initialize()
	{
		Refresh();
	}

	public void Refresh()
	{
		if (m_PageIndicators != null)
		{
			for (int i = 0; i < m_PageIndicators.Length; i++)
			{
				// Old dots are destroyed before rebuilding, so repeated Refresh calls don't pile
				// them up.
				Destroy(m_PageIndicators[i].gameObject);
			}
		}
		m_NumActiveChildren = 0;
		for (int i = 0; i < SlidingPanel.childCount; i++)
		{
			// Only activeSelf children count as pages and get a dot and a screen of width;
			// UpdateFading still visits every child.
			if (SlidingPanel.GetChild(i).gameObject.activeSelf)
			{
				m_NumActiveChildren++;
			}
		}
		m_PageIndicators = new SkinnedImage[m_NumActiveChildren];
		for (int i = 0; i < m_NumActiveChildren; i++)
		{
			GameObject dot = Instantiate(PageIndicatorPrefab);
			dot.transform.SetParent(PageIndicators, false);
			m_PageIndicators[i] = dot.GetComponent<SkinnedImage>();
		}
		float screenWidth = CanvasManager.Instance.GetScreenWidth();
		SlidingPanel.sizeDelta = new Vector2(screenWidth * m_NumActiveChildren, SlidingPanel.sizeDelta.y);
		m_SlideDistance = -screenWidth;
		SetCurrentPanelImmediate(InitialPanel);
		UpdatePageIndicators();
	}

	public int GetNumActiveChildren()
	{
		return m_NumActiveChildren;
	}

	public void SetCurrentPanelImmediate(int index)
	{
		SetCurrentPanel(index);
		// Snaps straight to the page; SetCurrentPanel alone only changes the target that Update
		// eases toward.
		SlidingPanel.anchoredPosition = new Vector2(m_CurrentPanel * m_SlideDistance, SlidingPanel.anchoredPosition.y);
		UpdateFading();
	}

	public void SetCurrentPanel(int index)
	{
		m_CurrentPanel = index;
		OnPageChange.Invoke();
		UpdatePageIndicators();
	}

	public int GetCurrentPanel()
	{
		return m_CurrentPanel;
	}

	public void OnBeginDrag(PointerEventData data)
	{
		m_IsDragging         = true;
		m_DragOffset         = 0.0f;
		m_SmoothedDragOffset = 0.0f;
		m_SmoothedVelocity   = 0.0f;
	}

	private float ScreenSpaceToPanelSpace(float value)
	{
		// Converts a pixel delta into panel units: dragging across the full Screen.width moves one
		// page.
		return (value / Screen.width) * -m_SlideDistance;
	}

	public void OnDrag(PointerEventData data)
	{
		float value = ScreenSpaceToPanelSpace(data.delta.x);
		// Rubber band past the last or first page: movement is halved, and once the smoothed
		// offset exceeds 75 it is also scaled by 75/|offset|. For example, an offset of 150 gives
		// 0.5 * 0.5 = 0.25.
		if ((m_CurrentPanel == m_PageIndicators.Length - 1 && m_DragOffset < 0.0f) ||
			(m_CurrentPanel == 0 && m_DragOffset > 0.0f))
		{
			value *= 0.5f * Mathf.Clamp01(1.0f / Mathf.Abs(m_SmoothedDragOffset) * 75.0f);
		}

		m_DragOffset += value;
		// Blends this frame's delta with the running velocity, which OnEndDrag compares against
		// PageFlipVelocity.
		m_SmoothedVelocity = Mathf.Lerp(value, m_SmoothedVelocity, TimeHelper.FrameIndependentMulFactor(0.5f));
	}

	public void OnEndDrag(PointerEventData data)
	{
		float velocity     = ScreenSpaceToPanelSpace(data.delta.x);
		float halfSlideAmt = Mathf.Abs(m_SlideDistance) * 0.5f;
		m_SmoothedVelocity = Mathf.Lerp(velocity, m_SmoothedVelocity, TimeHelper.FrameIndependentMulFactor(0.5f));

		// Moves forward at most one page per drag. On a 1080-wide screen, an offset beyond -540 or
		// a smoothed velocity at or below -PageFlipVelocity advances. The bounds check stops at
		// the last page.
		if (m_CurrentPanel < m_PageIndicators.Length - 1 &&
			(m_DragOffset < -halfSlideAmt || m_SmoothedVelocity <= -PageFlipVelocity))
		{
			m_CurrentPanel++;
			OnPageChange.Invoke();
		}
		else if (m_CurrentPanel > 0 &&
			(m_DragOffset > halfSlideAmt || m_SmoothedVelocity >= PageFlipVelocity))
		{
			m_CurrentPanel--;
			OnPageChange.Invoke();
		}

		// Offsets are cleared so Update eases from the current position to the new target.
		m_IsDragging         = false;
		m_DragOffset         = 0.0f;
		m_SmoothedDragOffset = 0.0f;
		UpdatePageIndicators();
	}

	private void Update()
	{
		float targetPos = m_CurrentPanel * m_SlideDistance;
		if (m_IsDragging)
		{
			// Trails the raw offset so the panel follows the finger smoothly.
			m_SmoothedDragOffset         = Mathf.Lerp(m_DragOffset, m_SmoothedDragOffset, TimeHelper.FrameIndependentMulFactor(DragSmoothing));
			targetPos                   += m_SmoothedDragOffset;
			SlidingPanel.anchoredPosition = new Vector2(targetPos, SlidingPanel.anchoredPosition.y);
		}
		else
		{
			float pos          = SlidingPanel.anchoredPosition.x;
			// Outside a drag, the position eases toward the page target by a frame-independent
			// factor.
			float smoothPos    = Mathf.Lerp(targetPos, pos, TimeHelper.FrameIndependentMulFactor(AnimationSpeed));
			SlidingPanel.anchoredPosition = new Vector2(smoothPos, SlidingPanel.anchoredPosition.y);
		}
		UpdateFading();
	}

	private void UpdateFading()
	{
		if (FadeInactivePages)
		{
			for (int i = 0; i < SlidingPanel.childCount; i++)
			{
				RectTransform t = SlidingPanel.GetChild(i) as RectTransform;
				CanvasGroup canvasGroup = t.gameObject.GetComponent<CanvasGroup>();
				float disableThreshold  = 1.0f;
				if (canvasGroup != null)
				{
					// A child with a CanvasGroup stays at alpha 1 only while this offset lies
					// within one page width, less 1 unit, of zero; otherwise it drops to 0.
					// Children without a CanvasGroup are skipped.
					float offset       = t.anchoredPosition.x + SlidingPanel.anchoredPosition.x - t.sizeDelta.x * 0.5f;
					bool isActive      = offset >= -t.sizeDelta.x + disableThreshold && offset <= t.sizeDelta.x - disableThreshold;
					canvasGroup.alpha  = isActive ? 1.0f : 0.0f;
				}
			}
		}
	}

	private void UpdatePageIndicators()
	{
		for (int i = 0; i < m_PageIndicators.Length; i++)
		{
			var dot = m_PageIndicators[i];
			// Only the dot for the current page gets EnabledDotColor.
			dot.SetSkinColor(i == m_CurrentPanel ? EnabledDotColor : DisabledDotColor);
		}
	}
}
