// Stand-in for the Unity engine: the host's core (reset, load, frames, keys, finding objects). Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Host
    {
        public static bool QuitRequested { get; set; }
        public static List<string> OpenedUrls { get; } = new List<string>();
        // Names of the clips audio sources started, in order (for tests).
        public static List<string> PlayedClips { get; } = new List<string>();

        // Implemented by the input side if it keeps state of its own.
        static partial void ResetInput();

        // The persistent data folder the last reset made: the next reset, or the end of the process, removes it.
        static string s_ResetFolder;

        static Host() { AppDomain.CurrentDomain.ProcessExit += (sender, e) => RemoveResetFolder(); }

        static void RemoveResetFolder()
        {
            if (s_ResetFolder != null && Directory.Exists(s_ResetFolder)) Directory.Delete(s_ResetFolder, true);
        }

        public static void Reset()
        {
            World.Clear();
            Time.Reset();
            Screen.width = 720;
            Screen.height = 1280;
            Application.targetFrameRate = -1;
            Application.systemLanguage = SystemLanguage.English;
            Random.InitState(Random.DefaultSeed);
            Input.Reset();
            QuitRequested = false;
            OpenedUrls.Clear();
            PlayedClips.Clear();
            RemoveResetFolder();
            s_ResetFolder = Path.Combine(Path.GetTempPath(), "unity-standin-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_ResetFolder);
            Application.persistentDataPath = s_ResetFolder;
            ResetInput();
        }

        public static void SetPersistentDataPath(string path)
        {
            Directory.CreateDirectory(path);
            Application.persistentDataPath = path;
        }

        // Runs the game's static [RuntimeInitializeOnLoadMethod] methods.
        public static void Load(Assembly game)
        {
            foreach (var type in game.GetTypes())
                foreach (var m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>() != null && m.GetParameters().Length == 0)
                        m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, null, null);
        }

        public static float FrameStep => Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 60f;

        // One frame: time, Start, Update, animators, LateUpdate, OnPostRender on camera objects, destroys.
        public static void RunFrame()
        {
            World.s_Errors.Clear();
            World.s_CollectErrors = true;
            try { Frame(); }
            finally { World.s_CollectErrors = false; }
            if (World.s_Errors.Count > 0)
            {
                var first = World.s_Errors[0];
                World.s_Errors.Clear();
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(first).Throw();
            }
        }

        static void Frame()
        {
            Time.Advance(FrameStep);
            Input.BeginFrame();

            for (int pass = 0; pass < 10; pass++)
            {
                bool any = false;
                foreach (var c in World.Snapshot())
                {
                    if (c.m_Started || !c.m_Awoken || c.m_Destroyed || !c.m_EnabledCalled || !c.m_GameObject.m_Live) continue;
                    c.m_Started = true;
                    any = true;
                    World.Call(c, "Start");
                }
                if (!any) break;
            }

            foreach (var c in World.Snapshot())
                if (Running(c)) World.Call(c, "Update");

            foreach (var c in World.Snapshot())
                if (c is Animator a && Running(a)) a.Advance(Time.deltaTime);

            foreach (var c in World.Snapshot())
                if (Running(c)) World.Call(c, "LateUpdate");

            foreach (var c in World.Snapshot())
            {
                if (!IsCamera(c.GetType()) || !Running(c)) continue;
                foreach (var other in c.m_GameObject.m_Components.ToArray())
                    if (!other.m_Destroyed && other.m_EnabledCalled && !(other is Transform)) World.Call(other, "OnPostRender");
            }

            World.ProcessPendingDestroys(false);
            Input.EndFrame();
        }

        static bool Running(Component c) => c.m_Started && !c.m_Destroyed && c.m_EnabledCalled && c.m_GameObject.m_Live;

        static bool IsCamera(Type t)
        {
            for (; t != null && t != typeof(Component); t = t.BaseType)
                if (t.Name == "Camera" && t.Namespace == "UnityEngine") return true;
            return false;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        // The frames in so many seconds of game time.
        public static int Frames(float seconds) => Math.Max((int)Math.Ceiling(seconds / FrameStep - 1e-4), 0);

        public static void RunSeconds(float seconds) => RunFrames(Frames(seconds));

        // The key goes down and up during the next frame, which is run.
        public static void PressKey(KeyCode key)
        {
            Input.QueueKey(key, true);
            Input.QueueKey(key, false);
            RunFrame();
        }

        public static GameObject Find(string name) => Find(name, false);
        public static GameObject FindAny(string name) => Find(name, true);

        // "Name" or "Name#k" (k-th match, 1-based) in hierarchy order; a clone's "(Clone)" suffix is ignored.
        static GameObject Find(string name, bool includeInactive)
        {
            int k = 1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int parsed)) { k = parsed; name = name.Substring(0, hash); }
            foreach (var go in World.All(includeInactive))
            {
                string n = go.name;
                if (n == name || n == name + "(Clone)")
                    if (--k == 0) return go;
            }
            return null;
        }
    }
}
