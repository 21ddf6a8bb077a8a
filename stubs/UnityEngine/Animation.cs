// Stand-in for the Unity engine: Animator, its controller of named clips, clip events and curves. Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// This stub keeps only a time, a function name and an int parameter. Unity's event also
    /// carries float, string and object parameters.
    /// </summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName = "";
        public int intParameter;
    }

    public class AnimationClip : Object
    {
        internal float m_Length;
        readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
        internal readonly List<(string path, Type type, string property, AnimationCurve curve)> m_Curves
            = new List<(string, Type, string, AnimationCurve)>();

        public AnimationClip() { }
        public AnimationClip(string name, float length, params AnimationEvent[] events)
        {
            this.name = name;
            m_Length = Math.Max(0f, length);
            if (events != null) foreach (var e in events) AddEvent(e);
        }

        public float length => m_Length;
        public void AddEvent(AnimationEvent evt)
        {
            m_Events.Add(evt);
            m_Events.Sort((a, b) => a.time.CompareTo(b.time));
        }
        internal List<AnimationEvent> EventList => m_Events;

        // relativePath "" is the animator's own object; propertyName like "localScale.x", "m_AnchoredPosition.y", "alpha".
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve)
        {
            m_Curves.RemoveAll(c => c.path == relativePath && c.type == type && c.property == propertyName);
            if (curve == null) return;
            m_Curves.Add((relativePath ?? "", type, propertyName, curve));
            foreach (var k in curve.keys) m_Length = Math.Max(m_Length, k.time);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] m_Clips;
        public RuntimeAnimatorController(params AnimationClip[] clips) { m_Clips = clips ?? new AnimationClip[0]; }
        internal AnimationClip[] Clips => m_Clips;
    }

    public struct AnimatorStateInfo
    {
        internal float m_NormalizedTime;
        public float normalizedTime => m_NormalizedTime;
    }

    // One layer. The first clip is the default state, entered whenever the animator is enabled.
    public class Animator : Behaviour
    {
        [SerializeField] RuntimeAnimatorController m_Controller;
        float m_Speed = 1f;
        AnimationClip m_Clip;
        float m_Time;
        bool m_FromStart;
        int m_Version;
        AnimationClip m_PendingClip;
        float m_PendingTime;
        readonly Dictionary<string, object> m_Parameters = new Dictionary<string, object>();

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set { m_Controller = value; m_Clip = null; if (m_EnabledCalled) PlayDefault(); }
        }
        public float speed { get => m_Speed; set => m_Speed = value; }

        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
            return (int)h;
        }

        AnimationClip FindClip(Func<AnimationClip, bool> match)
        {
            if (m_Controller == null) return null;
            foreach (var c in m_Controller.Clips) if (c != null && match(c)) return c;
            return null;
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        /// <summary>
        /// The layer argument is ignored because this stub has a single layer. Unity plays the
        /// state on the given layer, and -1 there means the first layer that has the state.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            var clip = FindClip(c => c.name == stateName || "Base Layer." + c.name == stateName);
            if (clip == null) { Debug.LogWarning("Animator.Play: state '" + stateName + "' not found on " + name); return; }
            Request(clip, normalizedTime);
        }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            var clip = FindClip(c => StringToHash(c.name) == stateNameHash || StringToHash("Base Layer." + c.name) == stateNameHash);
            if (clip == null) { Debug.LogWarning("Animator.Play: state hash " + stateNameHash + " not found on " + name); return; }
            Request(clip, normalizedTime);
        }

        void Request(AnimationClip clip, float normalizedTime)
        {
            if (m_EnabledCalled) Enter(clip, normalizedTime);
            else if (m_GameObject != null && m_GameObject.activeInHierarchy) { m_PendingClip = clip; m_PendingTime = normalizedTime; }
        }

        // Negative infinity keeps a state that is already current; otherwise the clip starts at normalizedTime.
        void Enter(AnimationClip clip, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (ReferenceEquals(clip, m_Clip)) return;
                normalizedTime = 0f;
            }
            m_Clip = clip;
            m_Time = normalizedTime * clip.length;
            m_FromStart = true;
            m_Version++;
        }

        void PlayDefault()
        {
            m_Clip = null;
            var first = FindClip(c => true);
            if (first != null) Enter(first, 0f);
        }

        internal void OnEnableInternal()
        {
            if (m_PendingClip != null) { var c = m_PendingClip; m_PendingClip = null; m_Clip = null; Enter(c, m_PendingTime); }
            else PlayDefault();
        }
        internal void OnDisableInternal() { m_Clip = null; m_PendingClip = null; m_Version++; }

        /// <summary>
        /// The value is only stored. No transitions exist in this stub, so unlike Unity a bool
        /// parameter never changes the playing state.
        /// </summary>
        public void SetBool(string name, bool value) => m_Parameters[name] = value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (m_Clip == null) return new AnimatorStateInfo { m_NormalizedTime = 1f };
            float len = m_Clip.length;
            return new AnimatorStateInfo { m_NormalizedTime = len > 0f ? m_Time / len : 1f };
        }

        // Called once a frame by the host for enabled animators on active objects.
        internal void Advance(float dt)
        {
            if (m_Clip == null) return;
            var clip = m_Clip;
            float len = clip.length;
            float prev = m_Time, next = prev + dt * m_Speed;
            bool fromStart = m_FromStart;
            if (next <= prev && !(fromStart && len <= 0f)) { ApplyCurves(); return; }
            m_FromStart = false;
            // Clips never loop here: time stops at the clip's length, so normalizedTime never
            // passes 1. In Unity a looping state keeps counting past 1, one whole number per loop.
            if (next > len) next = len;
            m_Time = next;
            int version = m_Version;

            // Event times crossed in (prev, next], or [prev, next] on the first step after entering.
            var due = new List<(float at, AnimationEvent e)>();
            foreach (var e in clip.EventList)
            {
                float at = Math.Min(Math.Max(e.time, 0f), len);
                if ((at > prev || (fromStart && at >= prev)) && at <= next) due.Add((at, e));
            }
            due.Sort((a, b) => a.at.CompareTo(b.at));
            ApplyCurves();
            foreach (var (_, e) in due)
            {
                World.SendMessage(m_GameObject, e.functionName, e);
                if (m_Version != version || m_Destroyed || !m_EnabledCalled) return;
            }
        }

        void ApplyCurves()
        {
            var clip = m_Clip;
            if (clip == null || clip.m_Curves.Count == 0) return;
            float t = Math.Min(m_Time, clip.length);
            foreach (var (path, type, property, curve) in clip.m_Curves)
            {
                var target = string.IsNullOrEmpty(path) ? transform : transform.Find(path);
                if (target == null) continue;
                var c = type == typeof(GameObject) ? null : target.gameObject.GetComponent(type);
                object obj = (object)c ?? target.gameObject;
                SetAnimated(obj, property, curve.Evaluate(t));
            }
        }

        static void SetAnimated(object obj, string property, float value)
        {
            var parts = property.Split('.');
            string name = parts[0] == "localEulerAnglesRaw" ? "localEulerAngles" : parts[0];
            const BindingFlags F = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var type = obj.GetType();
            var candidates = new List<string> { name };
            if (name.StartsWith("m_") && name.Length > 2) candidates.Add(char.ToLowerInvariant(name[2]) + name.Substring(3));
            if (name == "m_IsActive" && obj is GameObject go0) { go0.SetActive(value > 0.5f); return; }
            foreach (var n in candidates)
            {
                var p = type.GetProperty(n, F);
                if (p != null && p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0)
                {
                    p.SetValue(obj, Convert(p.GetValue(obj), p.PropertyType, parts, value));
                    return;
                }
                for (var t = type; t != null; t = t.BaseType)
                {
                    var f = t.GetField(n, F | BindingFlags.DeclaredOnly);
                    if (f != null) { f.SetValue(obj, Convert(f.GetValue(obj), f.FieldType, parts, value)); return; }
                }
            }
        }

        static object Convert(object current, Type type, string[] parts, float value)
        {
            if (type == typeof(float)) return value;
            if (type == typeof(bool)) return value > 0.5f;
            if (type == typeof(int)) return (int)Math.Round(value);
            if (parts.Length < 2 || current == null) return current;
            var f = type.GetField(parts[1]);
            if (f == null || f.FieldType != typeof(float)) return current;
            f.SetValue(current, value);
            return current;
        }
    }
}
