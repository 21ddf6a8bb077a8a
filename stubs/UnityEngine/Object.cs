// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour. Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        string m_Name = "";
        internal bool m_Destroyed, m_Destroying;
        internal readonly int m_InstanceId = ++s_NextId;

        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => m_Name;
        internal virtual void SetName(string value) => m_Name = value ?? "";
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().Name + ")";

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && m_Destroyed;
        public override int GetHashCode() => m_InstanceId;

        public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Clone(original, null, false, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => (T)Cloner.Clone(original, null, false, position, rotation);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            World.s_PendingDestroy.Add((obj, Time.time + Math.Max(0f, t)));
        }
        public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in World.FindAll(type)) return o;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_Live; // Awake/OnEnable delivered for the current activation

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, null) { }
        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool cloning, Type[] components, bool rect = false)
        {
            this.name = name;
            if (components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0) rect = true;
            Transform t = rect ? new RectTransform() : new Transform();
            World.Attach(this, t);
            World.s_Roots.Add(t);
            if (!cloning) m_Live = true;
            if (components != null)
                foreach (var c in components)
                    if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
        }

        public Transform transform => m_Components.Count > 0 ? (Transform)m_Components[0] : null;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (var t = transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            World.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rt0) return rt0;
                return World.MakeRect(this);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            World.Attach(this, c);
            if (m_Live) World.Wake(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (var c in m_Components) if (!c.m_Destroyed && c is T tc) list.Add(tc);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (var go in World.Tree(this, includeInactive))
            {
                var c = go.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (var go in World.Tree(this, includeInactive)) list.AddRange(go.GetComponents<T>());
            return list.ToArray();
        }

        // Root GameObjects (no parent), alive, in order (creation order unless reordered).
        internal static IEnumerable<GameObject> Roots()
        {
            foreach (var t in World.s_Roots.ToArray())
                if (!t.m_Destroyed && t.m_Parent == null) yield return t.m_GameObject;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken, m_EnabledCalled, m_Started;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        internal override string GetName() => m_GameObject != null ? m_GameObject.name : base.GetName();
        internal override void SetName(string value) { if (m_GameObject != null) m_GameObject.name = value; else base.SetName(value); }
        internal virtual bool IsEnabledSelf => true;

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => m_GameObject.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;
        internal override bool IsEnabledSelf => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Destroyed || m_GameObject == null || !m_GameObject.m_Live || !m_Awoken) return;
                if (value) World.Enable(this); else World.Disable(this);
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_EnabledCalled && m_GameObject != null && m_GameObject.m_Live;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    // The scene: every live object, the messages, activation and destruction.
    internal static class World
    {
        internal static readonly List<Transform> s_Roots = new List<Transform>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.m_Components.Add(c);
            s_Components.Add(c);
        }

        internal static Component[] Snapshot()
        {
            s_Components.RemoveAll(c => c.m_Destroyed);
            return s_Components.ToArray();
        }

        // Message lookup by name on the type chain, any access, no parameters.
        internal static MethodInfo Method(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) break;
            }
            s_Methods[(type, name)] = m;
            return m;
        }

        internal static bool Call(Component c, string name)
        {
            var m = Method(c.GetType(), name);
            if (m == null) return false;
            Invoke(m, c, null);
            return true;
        }

        // During a frame an exception is logged and the frame goes on (as Unity does); the host rethrows it after the frame.
        internal static bool s_CollectErrors;
        internal static readonly List<Exception> s_Errors = new List<Exception>();
        static void Invoke(MethodInfo m, object target, object[] args)
        {
            if (!s_CollectErrors) { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); return; }
            try { m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null); }
            catch (Exception e) { Debug.LogException(e); s_Errors.Add(e); }
        }

        internal static void SendMessage(GameObject go, string name, object arg)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (c.m_Destroyed || !(c is MonoBehaviour)) continue;
                for (var t = c.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                {
                    MethodInfo found = null;
                    object[] args = null;
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name != name) continue;
                        var ps = m.GetParameters();
                        if (ps.Length == 0) { if (found == null) { found = m; args = null; } }
                        else if (ps.Length == 1 && arg != null && ps[0].ParameterType.IsInstanceOfType(arg)) { found = m; args = new[] { arg }; break; }
                        else if (ps.Length == 1 && arg is AnimationEvent ev)
                        {
                            var pt = ps[0].ParameterType;
                            object a = pt == typeof(int) ? ev.intParameter : null;
                            if (a != null || !pt.IsValueType) { found = m; args = new[] { a }; break; }
                        }
                    }
                    if (found != null) { Invoke(found, c, args); break; }
                }
            }
        }

        // Awake (once) then OnEnable, for a component whose GameObject is live.
        internal static void Wake(Component c)
        {
            var go = c.m_GameObject;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Call(c, "Awake");
            }
            if (!c.m_Destroyed && go.m_Live && c.IsEnabledSelf && !c.m_EnabledCalled) Enable(c);
        }

        internal static void Enable(Component c)
        {
            if (c.m_EnabledCalled) return;
            c.m_EnabledCalled = true;
            if (c is Animator a) a.OnEnableInternal();
            Call(c, "OnEnable");
        }

        internal static void Disable(Component c)
        {
            if (!c.m_EnabledCalled) return;
            c.m_EnabledCalled = false;
            if (c is Animator a) a.OnDisableInternal();
            Call(c, "OnDisable");
        }

        // Brings Awake/OnEnable/OnDisable in line with activeInHierarchy, parent first, depth first.
        internal static void Refresh(GameObject go)
        {
            if (go.m_Destroyed) return;
            bool now = go.activeInHierarchy;
            if (now && !go.m_Live)
            {
                go.m_Live = true;
                foreach (var c in go.m_Components.ToArray())
                {
                    if (!go.m_Live) break;
                    if (!c.m_Destroyed) Wake(c);
                }
            }
            else if (!now && go.m_Live)
            {
                go.m_Live = false;
                foreach (var c in go.m_Components.ToArray())
                    if (!c.m_Destroyed) Disable(c);
            }
            var t = go.transform;
            if (t == null) return;
            foreach (var child in t.m_Children.ToArray())
                if (child.m_Parent == t) Refresh(child.m_GameObject);
        }

        internal static IEnumerable<GameObject> Tree(GameObject root, bool includeInactive)
        {
            if (root.m_Destroyed || (!includeInactive && !root.activeInHierarchy)) yield break;
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                if (t.m_Destroyed || (!includeInactive && !t.m_GameObject.m_ActiveSelf)) continue;
                yield return t.m_GameObject;
                for (int i = t.m_Children.Count - 1; i >= 0; i--) stack.Push(t.m_Children[i]);
            }
        }

        // All objects in hierarchy order: roots in order, depth first.
        internal static IEnumerable<GameObject> All(bool includeInactive)
        {
            foreach (var r in GameObject.Roots())
                foreach (var go in Tree(r, includeInactive)) yield return go;
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (var c in Snapshot())
                if (type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) yield return c;
            if (type == typeof(GameObject) || type == typeof(Object))
                foreach (var go in All(false)) yield return go;
        }

        internal static RectTransform MakeRect(GameObject go)
        {
            var old = go.transform;
            var rt = new RectTransform();
            rt.m_GameObject = go;
            go.m_Components[0] = rt;
            int i = s_Components.IndexOf(old);
            if (i >= 0) s_Components[i] = rt; else s_Components.Add(rt);
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = rt;
            int r = s_Roots.IndexOf(old);
            if (r >= 0) s_Roots[r] = rt;
            foreach (var ch in old.m_Children) { ch.m_Parent = rt; rt.m_Children.Add(ch); }
            old.m_Children.Clear();
            rt.localPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            old.m_Destroyed = true;
            return rt;
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed || obj.m_Destroying) return;
            // A Transform passed here takes its whole GameObject with it in this stub. Unity
            // refuses to destroy a Transform and only logs an error.
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) DestroyGameObject(t.m_GameObject);
            else if (obj is Component c)
            {
                c.m_Destroying = true;
                Disable(c);
                if (c.m_Awoken) Call(c, "OnDestroy");
                c.m_Destroyed = true;
                c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed || go.m_Destroying) return;
            var tree = new List<GameObject>(Tree(go, true));
            foreach (var g in tree) { g.m_Destroying = true; foreach (var c in g.m_Components) c.m_Destroying = true; }
            foreach (var g in tree)
            {
                if (!g.m_Live) continue;
                g.m_Live = false;
                foreach (var c in g.m_Components.ToArray()) Disable(c);
            }
            foreach (var g in tree)
                foreach (var c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Call(c, "OnDestroy");
            var t = go.transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else s_Roots.Remove(t);
            foreach (var g in tree)
            {
                g.m_Destroyed = true;
                foreach (var c in g.m_Components) c.m_Destroyed = true;
            }
        }

        // Destroys whose time has come, in order; destroys requested meanwhile are handled too.
        internal static void ProcessPendingDestroys(bool all)
        {
            for (int guard = 0; guard < 100; guard++)
            {
                var due = s_PendingDestroy.FindAll(p => all || p.time <= Time.time + 1e-6f);
                if (due.Count == 0) return;
                s_PendingDestroy.RemoveAll(p => all || p.time <= Time.time + 1e-6f);
                foreach (var p in due) DestroyNow(p.obj);
            }
        }

        internal static void Clear()
        {
            foreach (var r in s_Roots.ToArray()) DestroyNow(r.m_GameObject);
            s_Roots.Clear();
            s_Components.Clear();
            s_PendingDestroy.Clear();
        }
    }
}
