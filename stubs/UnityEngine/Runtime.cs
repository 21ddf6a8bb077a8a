// Stand-in for the Unity engine: Time, Input, Application, Screen, Debug, Resources, attributes, events. Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    // Game time only: every clock advances by the host's fixed step.
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = realtimeSinceStartup = 0f;
            frameCount = 0;
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step;
            unscaledTime += step;
            realtimeSinceStartup += step;
            time += deltaTime;
        }
    }

    public enum KeyCode
    {
        Escape = 27, Mouse0 = 323,
    }

    // Key and button events are queued by the host and seen during the next frame.
    public static class Input
    {
        static readonly HashSet<KeyCode> s_QueuedDown = new HashSet<KeyCode>(), s_QueuedUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key);
        public static bool anyKeyDown => s_Down.Count > 0;

        // Hooks for the host (keys) and the pointer side (mouse button 0 on press/release).
        internal static void QueueKey(KeyCode key, bool down)
        {
            if (down) s_QueuedDown.Add(key);
            else s_QueuedUp.Add(key);
        }
        internal static void QueueMouseButton(int button, bool down) => QueueKey(KeyCode.Mouse0 + button, down);

        internal static void BeginFrame()
        {
            s_Down.UnionWith(s_QueuedDown);
            s_Up.UnionWith(s_QueuedUp);
            s_QueuedDown.Clear();
            s_QueuedUp.Clear();
        }
        internal static void EndFrame() { s_Down.Clear(); s_Up.Clear(); }
        internal static void Reset()
        {
            s_QueuedDown.Clear(); s_QueuedUp.Clear(); s_Down.Clear(); s_Up.Clear();
        }
    }

    public enum SystemLanguage
    {
        English = 10, French = 14,
    }

    public static class Application
    {
        internal const string DefaultIdentifier = "com.example.game";
        public static string identifier { get; internal set; } = DefaultIdentifier;
        public static string bundleIdentifier => identifier;
        public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath { get; internal set; } = "";

        /// <summary>
        /// Only sets Host.QuitRequested and returns, whereas Unity's Application.Quit closes the
        /// running player.
        /// </summary>
        public static void Quit() => Host.QuitRequested = true;
        public static void OpenURL(string url)
        {
            // Records and prints the URL without opening anything, whereas Unity passes it to the
            // system to open in a browser or a matching app.
            Host.OpenedUrls.Add(url);
            Console.WriteLine("open URL: " + url);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280 unless set internally, unlike Unity, which reports the size of the
        /// actual window or display.
        /// </summary>
        public static int width { get; internal set; } = 720;
        public static int height { get; internal set; } = 1280;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes);
        public override string ToString() => text;
    }

    // Text assets are read from <output folder>/Resources/<path>.json|.txt|.bytes.
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            // Only text assets load here, and any type that a TextAsset can't be assigned to gives
            // null, whereas Unity loads any asset type built into the player's Resources folders.
            if (!type.IsAssignableFrom(typeof(TextAsset))) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (var ext in new[] { ".json", ".txt", ".bytes", "" })
            {
                string file = basePath + ext;
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Method)] public class RuntimeInitializeOnLoadMethodAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }
}

namespace UnityEngine.Serialization
{
    // Only the namespace is used by the game (a using directive).
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is used by the game (a using directive); there is one scene.
    public static class SceneManager { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners added at run time are not serialized, so clones start without them (as in Unity).
    [Serializable]
    public abstract class UnityEventBase { }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> m_Calls = new List<UnityAction>();
        /// <summary>
        /// Nothing can add a listener to this event, so Invoke calls no one, whereas Unity's
        /// UnityEvent calls listeners added with AddListener and those set in the Inspector.
        /// </summary>
        public void Invoke() { foreach (var c in m_Calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void Invoke(T0 arg0) { foreach (var c in m_Calls.ToArray()) c(arg0); }
    }
}
