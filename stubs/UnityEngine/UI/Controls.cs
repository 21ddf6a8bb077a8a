// Stand-in for the Unity engine: UI controls (Selectable, Toggle, Dropdown, ScrollRect). Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private Graphic m_TargetGraphic;

        /// <summary>
        /// Only stored: no colour, sprite or animation transition is ever played on it, unlike
        /// Unity's Selectable, which tints or swaps it as its state changes.
        /// </summary>
        public Graphic targetGraphic { get { return m_TargetGraphic; } set { m_TargetGraphic = value; } }

        /// <summary>Interactable itself and in every CanvasGroup above.</summary>
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            // Climbs through every ancestor, whereas Unity's Selectable stops climbing at a
            // CanvasGroup whose ignoreParentGroups is set.
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.interactable) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing here, whereas Unity's Selectable, when interactable and hit with the left
        /// button, makes itself the EventSystem's selected object and shows its pressed state.
        /// </summary>
        public virtual void OnPointerDown(PointerEventData eventData) { }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        /// <summary>The checkmark: shown while on, hidden (alpha 0) while off.</summary>
        public Graphic graphic;
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] private bool m_IsOn;

        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }

        private void Set(bool value, bool notify)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            PlayEffect();
            if (notify) onValueChanged.Invoke(m_IsOn);
        }

        private void PlayEffect()
        {
            // Always instant, whereas Unity's Toggle with the Fade transition fades the checkmark
            // over 0.1 seconds unless the change is made instantly.
            if (graphic != null) graphic.CrossFadeAlpha(m_IsOn ? 1f : 0f, 0f, true);
        }

        protected override void OnEnable() { base.OnEnable(); PlayEffect(); }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    /// <summary>The list of options is not shown on a click; the host picks an option with Host.Pick.</summary>
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string m_Text;
            public OptionData() { }
            public OptionData(string text) { m_Text = text; }
            public string text { get { return m_Text; } set { m_Text = value; } }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] private Text m_CaptionText;
        [SerializeField] private List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] private int m_Value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public Text captionText { get { return m_CaptionText; } set { m_CaptionText = value; RefreshShownValue(); } }
        public List<OptionData> options { get { return m_Options; } set { m_Options = value; RefreshShownValue(); } }
        public int value { get { return m_Value; } set { Set(value, true); } }

        private void Set(int v, bool notify)
        {
            if (v == m_Value || m_Options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, m_Options.Count - 1);
            RefreshShownValue();
            if (notify) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            if (m_CaptionText == null) return;
            m_CaptionText.text = m_Options.Count > 0 && m_Value >= 0 && m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
        }

        protected override void Start() { base.Start(); RefreshShownValue(); }

        public virtual void OnPointerClick(PointerEventData eventData) { }
    }

    /// <summary>
    /// Moves its content with drags along the enabled axes, kept within the viewport (content smaller than the
    /// view stays at its pivot side), with inertia after the drag.
    /// </summary>
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();

        private Vector2 m_PointerStartLocal;
        private Vector2 m_ContentStartPosition;
        private Vector2 m_PrevPosition;
        private Vector2 m_Velocity;
        private bool m_Dragging;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : transform as RectTransform; } }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocal = ToViewLocal(eventData.position);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 local = ToViewLocal(eventData.position);
            Vector2 pos = m_ContentStartPosition + (local - m_PointerStartLocal);
            SetContentAnchoredPosition(pos);
            // Elastic here clamps the content straight back inside the view on every drag step, so
            // it never overshoots, unlike Unity, where Elastic lets it stretch past the edge and
            // springs it back over the elasticity time.
            if (m_MovementType != MovementType.Unrestricted)
                SetContentAnchoredPosition(m_Content.anchoredPosition + CalculateOffset());
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.deltaTime;
            if (!m_Dragging && (m_Velocity.x != 0f || m_Velocity.y != 0f) && dt > 0f)
            {
                Vector2 v = m_Inertia ? m_Velocity * Mathf.Pow(m_DecelerationRate, dt) : Vector2.zero;
                if (Mathf.Abs(v.x) < 1f) v.x = 0f;
                if (Mathf.Abs(v.y) < 1f) v.y = 0f;
                m_Velocity = v;
                SetContentAnchoredPosition(m_Content.anchoredPosition + v * dt);
                if (m_MovementType != MovementType.Unrestricted)
                {
                    Vector2 off = CalculateOffset();
                    if (off.x != 0f) m_Velocity.x = 0f;
                    if (off.y != 0f) m_Velocity.y = 0f;
                    SetContentAnchoredPosition(m_Content.anchoredPosition + off);
                }
            }
            if (m_Dragging && m_Inertia && dt > 0f)
            {
                Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, Mathf.Clamp01(dt * 10f));
            }
            m_PrevPosition = m_Content.anchoredPosition;
        }

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 current = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = current.x;
            if (!m_Vertical) position.y = current.y;
            if (position.x == current.x && position.y == current.y) return;
            m_Content.anchoredPosition = position;
            // Fires at once on each move, so one drag step can raise it twice, whereas Unity's
            // ScrollRect raises onValueChanged once from LateUpdate when the position changed
            // since the last frame.
            onValueChanged.Invoke(normalizedPosition);
        }

        private Vector2 ToViewLocal(Vector2 screen)
        {
            Vector2 local;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, screen, null, out local);
            return local;
        }

        // Bounds of the view and of the content in the view's local space.
        private void GetBounds(out Vector2 viewMin, out Vector2 viewMax, out Vector2 contentMin, out Vector2 contentMax)
        {
            RectTransform view = viewRect;
            Rect vr = view.rect;
            viewMin = new Vector2(vr.xMin, vr.yMin);
            viewMax = new Vector2(vr.xMax, vr.yMax);
            Vector3[] corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            contentMin = new Vector2(float.MaxValue, float.MaxValue);
            contentMax = new Vector2(float.MinValue, float.MinValue);
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = view.InverseTransformPoint(corners[i]);
                contentMin = new Vector2(Mathf.Min(contentMin.x, p.x), Mathf.Min(contentMin.y, p.y));
                contentMax = new Vector2(Mathf.Max(contentMax.x, p.x), Mathf.Max(contentMax.y, p.y));
            }
        }

        private static float AxisOffset(float vMin, float vMax, float cMin, float cMax, float pivot)
        {
            float diff = (vMax - vMin) - (cMax - cMin);
            if (diff > 0f) { cMin -= diff * pivot; cMax += diff * (1f - pivot); }
            if (cMin > vMin) return vMin - cMin;
            if (cMax < vMax) return vMax - cMax;
            return 0f;
        }

        private Vector2 CalculateOffset()
        {
            Vector2 vMin, vMax, cMin, cMax;
            GetBounds(out vMin, out vMax, out cMin, out cMax);
            Vector2 pivot = m_Content.pivot;
            return new Vector2(m_Horizontal ? AxisOffset(vMin.x, vMax.x, cMin.x, cMax.x, pivot.x) : 0f,
                               m_Vertical ? AxisOffset(vMin.y, vMax.y, cMin.y, cMax.y, pivot.y) : 0f);
        }

        private float GetNormalized(int axis)
        {
            if (m_Content == null) return 0f;
            Vector2 vMin, vMax, cMin, cMax;
            GetBounds(out vMin, out vMax, out cMin, out cMax);
            float v0 = axis == 0 ? vMin.x : vMin.y, c0 = axis == 0 ? cMin.x : cMin.y;
            float hidden = axis == 0 ? (cMax.x - cMin.x) - (vMax.x - vMin.x) : (cMax.y - cMin.y) - (vMax.y - vMin.y);
            if (hidden <= 0f) return v0 > c0 ? 1f : 0f;
            return (v0 - c0) / hidden;
        }

        private void SetNormalized(float value, int axis)
        {
            if (m_Content == null) return;
            Vector2 vMin, vMax, cMin, cMax;
            GetBounds(out vMin, out vMax, out cMin, out cMax);
            float v0 = axis == 0 ? vMin.x : vMin.y, c0 = axis == 0 ? cMin.x : cMin.y;
            float hidden = axis == 0 ? (cMax.x - cMin.x) - (vMax.x - vMin.x) : (cMax.y - cMin.y) - (vMax.y - vMin.y);
            float move = (v0 - value * hidden) - c0;
            if (Mathf.Abs(move) < 0.01f) return;
            Vector2 p = m_Content.anchoredPosition;
            if (axis == 0) p.x += move; else p.y += move;
            m_Content.anchoredPosition = p;
            // Clears velocity on both axes, whereas Unity's ScrollRect clears it only on the axis
            // that was set.
            m_Velocity = Vector2.zero;
            onValueChanged.Invoke(normalizedPosition);
        }

        public float horizontalNormalizedPosition { get { return GetNormalized(0); } set { SetNormalized(value, 0); } }
        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }
        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { SetNormalized(value.x, 0); SetNormalized(value.y, 1); }
        }
    }
}
