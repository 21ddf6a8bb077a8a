// Stand-in for the Unity engine: the host's pointer (a single touch delivered as Unity's input module does) and its inspection of the UI. Not the engine; only what the player and the tests call.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Host
    {
        const int DragSteps = 10;

        static GameObject Need(string name)
        {
            GameObject go = Find(name);
            if (go == null) throw new InvalidOperationException("Host: no active object named '" + name + "'");
            return go;
        }

        /// <summary>World (== screen) centre of the object's rect.</summary>
        public static Vector2 Centre(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            Vector3 p = rt != null ? rt.TransformPoint(rt.rect.center) : go.transform.position;
            return new Vector2(p.x, p.y);
        }

        /// <summary>Press at a screen point, then one frame.</summary>
        public static void Press(Vector2 screenPoint) { PointerInput.Down(screenPoint); RunFrame(); }

        /// <summary>Release at the current pointer position, then one frame.</summary>
        public static void Release() { PointerInput.Up(PointerInput.Position); RunFrame(); }

        /// <summary>Press at the centre, one frame, release at the same point, one frame.</summary>
        public static void Tap(string name) { Tap(Need(name)); }
        public static void Tap(GameObject go) { Tap(Centre(go)); }
        public static void Tap(Vector2 screenPoint)
        {
            PointerInput.Down(screenPoint); RunFrame();
            PointerInput.Up(screenPoint); RunFrame();
        }

        /// <summary>Press at the centre, keep it down for the given seconds of frames, release, one frame.</summary>
        public static void Hold(string name, float seconds) { Hold(Need(name), seconds); }
        public static void Hold(GameObject go, float seconds)
        {
            Vector2 p = Centre(go);
            PointerInput.Down(p); RunSeconds(seconds);
            PointerInput.Up(p); RunFrame();
        }

        /// <summary>Press at from's centre, one frame, then move in steps (a frame each) to to's centre, release there, one frame.</summary>
        public static void Drag(string from, string to) { Drag(Need(from), Need(to)); }
        public static void Drag(GameObject from, GameObject to)
        {
            Vector2 p0 = Centre(from);
            PointerInput.Down(p0); RunFrame();
            DragTo(p0, Centre(to));
        }
        public static void Drag(Vector2 from, Vector2 to)
        {
            PointerInput.Down(from); RunFrame();
            DragTo(from, to);
        }

        /// <summary>Drag from the object's centre horizontally by dx pixels, in steps, and release.</summary>
        public static void Swipe(string name, float dx) { Swipe(Need(name), dx); }
        public static void Swipe(GameObject go, float dx)
        {
            Vector2 p0 = Centre(go);
            PointerInput.Down(p0); RunFrame();
            DragTo(p0, p0 + new Vector2(dx, 0f));
        }

        static void DragTo(Vector2 p0, Vector2 p1)
        {
            for (int i = 1; i <= DragSteps; i++)
            {
                PointerInput.Move(Vector2.Lerp(p0, p1, (float)i / DragSteps));
                RunFrame();
            }
            PointerInput.Up(p1); RunFrame();
        }

        /// <summary>Sets the dropdown's value (firing onValueChanged when it changes), then one frame.</summary>
        public static void Pick(string dropdownName, int option) { Pick(Need(dropdownName), option); }
        public static void Pick(GameObject dropdown, int option)
        {
            Dropdown d = dropdown.GetComponent<Dropdown>() ?? dropdown.GetComponentInChildren<Dropdown>();
            if (d == null) throw new InvalidOperationException("Host: no Dropdown on '" + dropdown.name + "'");
            d.value = option;
            RunFrame();
        }

        /// <summary>The object the pointer would hit at that point (null when none).</summary>
        public static GameObject RaycastAt(Vector2 screenPoint) { return PointerInput.Raycast(screenPoint); }

        /// <summary>Texts of active, enabled Text components with non-empty text and CanvasGroup alpha above 0, in hierarchy order.</summary>
        public static List<string> VisibleTexts()
        {
            List<string> list = new List<string>();
            foreach (GameObject root in GameObject.Roots())
                foreach (Text t in root.GetComponentsInChildren<Text>())
                    if (t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text) && UIRender.GroupAlpha(t.transform) > 0f)
                        list.Add(t.text);
            return list;
        }

        /// <summary>PNG of the screen (Screen.width x Screen.height): the canvases that reach the screen, drawn now.</summary>
        public static byte[] Screenshot() { return Png.Encode(UIRender.RenderScreen(), Screen.width, Screen.height); }
        public static void Screenshot(string file) { File.WriteAllBytes(file, Screenshot()); }

        static partial void ResetInput() { PointerInput.Reset(); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// One touch (pointerId 0, left button), as Unity's input module treats it: enter on press, down to the first
    /// down-handler up the hierarchy, potential drag on the first drag-handler; moves past the drag threshold
    /// begin the drag (a press target other than the drag target then gets its pointer-up and loses the click);
    /// release: up, click when released over the press target's click handler, else drop, then end drag, then exit.
    /// </summary>
    internal static class PointerInput
    {
        static PointerEventData s_Data;
        internal static Vector2 Position;

        internal static void Reset() { s_Data = null; }

        static Camera EventCamera(Canvas c) { return c.renderMode == RenderMode.ScreenSpaceOverlay ? null : c.worldCamera; }

        /// <summary>The topmost (last drawn) raycast-target graphic that holds the point and that every filter above lets through.</summary>
        internal static GameObject Raycast(Vector2 p)
        {
            GameObject hit = null;
            foreach (Canvas canvas in UIRender.ScreenCanvases())
            {
                Camera cam = EventCamera(canvas);
                foreach (Graphic g in UIRender.Graphics(new List<Canvas> { canvas }))
                {
                    if (!g.raycastTarget || g.rectTransform == null) continue;
                    if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p, cam)) continue;
                    if (!g.Raycast(p, cam)) continue;
                    hit = g.gameObject;
                }
            }
            return hit;
        }

        static bool Valid(Component c)
        {
            if (c == null) return false;
            Behaviour b = c as Behaviour;
            return b != null ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy;
        }

        static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            List<T> list = new List<T>();
            if (go == null) return list;
            foreach (Component c in go.GetComponents<Component>())
                if (c is T h && Valid(c)) list.Add(h);
            return list;
        }

        static bool Execute<T>(GameObject go, Action<T> f) where T : class, IEventSystemHandler
        {
            List<T> hs = Handlers<T>(go);
            foreach (T h in hs) f(h);
            return hs.Count > 0;
        }

        static GameObject HandlerUp<T>(GameObject go) where T : class, IEventSystemHandler
        {
            if (go == null) return null;
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Handlers<T>(t.gameObject).Count > 0) return t.gameObject;
            return null;
        }

        static GameObject ExecuteUp<T>(GameObject go, Action<T> f) where T : class, IEventSystemHandler
        {
            GameObject h = HandlerUp<T>(go);
            if (h != null) Execute(h, f);
            return h;
        }

        static void Hit(PointerEventData d, Vector2 p)
        {
            d.delta = p - d.position;
            d.position = p;
            Position = p;
            d.pointerCurrentRaycast = new RaycastResult { gameObject = Raycast(p), screenPosition = p };
        }

        // Exit from the old chain and enter into the new one, up to their common ancestor (exclusive).
        static void ExitEnter(PointerEventData d, GameObject target)
        {
            GameObject old = d.pointerEnter;
            if (old == target && target != null) return;
            HashSet<Transform> newChain = new HashSet<Transform>();
            if (target != null) for (Transform t = target.transform; t != null; t = t.parent) newChain.Add(t);
            Transform common = null;
            if (old != null)
                for (Transform t = old.transform; t != null; t = t.parent)
                {
                    if (newChain.Contains(t)) { common = t; break; }
                    Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(d));
                    d.hovered.Remove(t.gameObject);
                }
            else
            {
                foreach (GameObject h in d.hovered.ToArray()) Execute<IPointerExitHandler>(h, x => x.OnPointerExit(d));
                d.hovered.Clear();
            }
            d.pointerEnter = target;
            if (target != null)
                for (Transform t = target.transform; t != null && t != common; t = t.parent)
                {
                    Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(d));
                    d.hovered.Add(t.gameObject);
                }
        }

        internal static void Down(Vector2 p)
        {
            if (s_Data != null) Up(Position);
            PointerEventData d = new PointerEventData(EventSystem.current)
            {
                pointerId = 0,
                button = PointerEventData.InputButton.Left,
                position = p,
            };
            s_Data = d;
            Hit(d, p);
            d.delta = Vector2.zero;
            d.pressPosition = p;
            d.eligibleForClick = true;
            d.dragging = false;
            d.useDragThreshold = true;
            d.pointerPressRaycast = d.pointerCurrentRaycast;
            GameObject hit = d.pointerCurrentRaycast.gameObject;
            Input.QueueMouseButton(0, true);

            ExitEnter(d, hit);
            GameObject press = ExecuteUp<IPointerDownHandler>(hit, h => h.OnPointerDown(d));
            if (press == null) press = HandlerUp<IPointerClickHandler>(hit);
            d.pointerPress = press;
            d.rawPointerPress = hit;
            d.clickCount = 1;
            d.clickTime = Time.time;
            d.pointerDrag = HandlerUp<IDragHandler>(hit);
            if (d.pointerDrag != null) Execute<IInitializePotentialDragHandler>(d.pointerDrag, h => h.OnInitializePotentialDrag(d));
        }

        internal static void Move(Vector2 p)
        {
            PointerEventData d = s_Data;
            if (d == null) { Position = p; return; }
            Hit(d, p);
            ExitEnter(d, d.pointerCurrentRaycast.gameObject);
            if (d.pointerDrag == null || !d.IsPointerMoving()) return;
            if (!d.dragging)
            {
                float threshold = EventSystem.current != null ? EventSystem.current.pixelDragThreshold : 10f;
                Vector2 moved = d.pressPosition - p;
                if (!d.useDragThreshold || moved.x * moved.x + moved.y * moved.y >= threshold * threshold)
                {
                    Execute<IBeginDragHandler>(d.pointerDrag, h => h.OnBeginDrag(d));
                    d.dragging = true;
                }
            }
            if (d.dragging)
            {
                if (d.pointerPress != d.pointerDrag)
                {
                    Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
                    d.eligibleForClick = false;
                    d.pointerPress = null;
                    d.rawPointerPress = null;
                }
                Execute<IDragHandler>(d.pointerDrag, h => h.OnDrag(d));
            }
        }

        internal static void Up(Vector2 p)
        {
            PointerEventData d = s_Data;
            if (d == null) { Position = p; return; }
            Hit(d, p);
            Input.QueueMouseButton(0, false);
            GameObject over = d.pointerCurrentRaycast.gameObject;

            Execute<IPointerUpHandler>(d.pointerPress, h => h.OnPointerUp(d));
            GameObject clickHandler = HandlerUp<IPointerClickHandler>(over);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                Execute<IPointerClickHandler>(d.pointerPress, h => h.OnPointerClick(d));
            else if (d.pointerDrag != null && d.dragging)
                ExecuteUp<IDropHandler>(over, h => h.OnDrop(d));
            d.eligibleForClick = false;
            d.lastPress = d.pointerPress;
            d.pointerPress = null;
            d.rawPointerPress = null;
            if (d.pointerDrag != null && d.dragging) Execute<IEndDragHandler>(d.pointerDrag, h => h.OnEndDrag(d));
            d.dragging = false;
            d.pointerDrag = null;
            ExitEnter(d, null);
            s_Data = null;
        }
    }
}
