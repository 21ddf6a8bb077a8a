// Stand-in for the Unity engine: canvases, canvas groups, cameras, textures, sprites and the plain UI renderer. Not the engine; only what the game calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Draws UI canvases in software into colour arrays. A camera's Render, or a screen read,
    /// clears a buffer and has UIRender fill the graphics' mesh triangles with blending. Texture2D
    /// keeps readable pixels that ReadPixels copies into and Png encodes.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1 }
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum RenderTextureFormat { ARGB32 = 0 }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4 }
    public enum TextureWrapMode { Clamp = 1 }

    public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

    /// <summary>
    /// A root of drawn UI. Both screen-space modes map the canvas's world space to target pixels one to one
    /// (world == screen); overlay canvases go to the screen, the others to their worldCamera's target
    /// (the screen when the camera has no target texture).
    /// </summary>
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private int m_SortingOrder;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }

    }

    /// <summary>Alpha multiplied into everything below; interactable and blocksRaycasts gate the UI below.</summary>
    public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }
    }

    /// <summary>Renders the canvases whose worldCamera it is into its target, then calls OnPostRender beside it.</summary>
    public sealed class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture;

        /// <summary>The first active, enabled camera drawing to the screen, in hierarchy order.</summary>
        public static Camera main
        {
            // Tags play no part in this stub. Unity's Camera.main considers only enabled cameras
            // tagged MainCamera.
            get
            {
                Camera first = null;
                foreach (GameObject root in GameObject.Roots())
                    foreach (Camera c in root.GetComponentsInChildren<Camera>())
                        if (c.isActiveAndEnabled && c.targetTexture == null && first == null) first = c;
                return first;
            }
        }
        public static Camera current { get; private set; }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        /// <summary>Copies the other camera's settings and its transform's position and rotation, as Unity does.</summary>
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            orthographic = other.orthographic; orthographicSize = other.orthographicSize;
            clearFlags = other.clearFlags; backgroundColor = other.backgroundColor; targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        /// <summary>
        /// Only canvases are drawn here: scene objects are never rendered, and the Skybox flag just
        /// fills with backgroundColor. Unity renders the scene geometry and draws the skybox.
        /// </summary>
        public void Render()
        {
            int w = pixelWidth, h = pixelHeight;
            Color[] buffer = targetTexture != null ? targetTexture.pixels : new Color[w * h];
            if (clearFlags == CameraClearFlags.SolidColor || clearFlags == CameraClearFlags.Skybox)
                for (int i = 0; i < buffer.Length; i++) buffer[i] = backgroundColor;
            UIRender.Draw(buffer, w, h, UIRender.Canvases(c => c.renderMode != RenderMode.ScreenSpaceOverlay && c.worldCamera == this));

            RenderTexture prevActive = RenderTexture.active;
            Camera prevCurrent = current;
            RenderTexture.active = targetTexture;
            current = this;
            try
            {
                foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
                    if (mb != null && mb.isActiveAndEnabled) UIRender.CallMessage(mb, "OnPostRender");
            }
            finally
            {
                RenderTexture.active = prevActive;
                current = prevCurrent;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        private int m_Width, m_Height;
        internal Color[] pixels;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width; m_Height = height; this.depth = depth; this.format = format;
            pixels = new Color[width * height];
        }
        public int depth;
        public RenderTextureFormat format;
        /// <summary>
        /// Setting width or height is ignored in this stub. Unity lets a RenderTexture's size be
        /// changed before it is created.
        /// </summary>
        public override int width { get { return m_Width; } set { } }
        public override int height { get { return m_Height; } set { } }
    }

    /// <summary>Pixels kept as colours, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Texture
    {
        private int m_Width, m_Height;
        private Color[] m_Pixels;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// The mipChain and linear arguments are ignored in this stub. Unity uses them to decide
        /// whether mipmap levels exist and which colour space the data is in.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            format = textureFormat;
            Allocate(width, height);
        }

        private void Allocate(int w, int h)
        {
            m_Width = Math.Max(w, 0); m_Height = Math.Max(h, 0);
            m_Pixels = new Color[m_Width * m_Height];
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Stored(new Color(0f, 0f, 0f, 0f));
        }

        public override int width { get { return m_Width; } set { } }
        public override int height { get { return m_Height; } set { } }

        public bool Resize(int width, int height) { Allocate(width, height); return true; }

        private Color Stored(Color c)
        {
            switch (format)
            {
                case TextureFormat.RGB24: return new Color(c.r, c.g, c.b, 1f);
                case TextureFormat.Alpha8: return new Color(1f, 1f, 1f, c.a);
                default: return c;
            }
        }

        /// <summary>Copies a block from RenderTexture.active (or from the screen, drawn now, when none is active).</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
        {
            RenderTexture rt = RenderTexture.active;
            Color[] src; int sw, sh;
            if (rt != null) { src = rt.pixels; sw = rt.width; sh = rt.height; }
            else { sw = Screen.width; sh = Screen.height; src = UIRender.RenderScreen(); }
            int x0 = Mathf.RoundToInt(source.x), y0 = Mathf.RoundToInt(source.y);
            int w = Mathf.RoundToInt(source.width), h = Mathf.RoundToInt(source.height);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int sx = x0 + x, sy = y0 + y, dx = destX + x, dy = destY + y;
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || dx < 0 || dy < 0 || dx >= m_Width || dy >= m_Height) continue;
                    m_Pixels[dy * m_Width + dx] = Stored(src[sy * sw + sx]);
                }
        }

        /// <summary>
        /// Both Apply overloads do nothing in this stub, because pixels live only in managed
        /// memory. In Unity, Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length < m_Pixels.Length) throw new ArgumentException("SetPixels: wrong number of pixels");
            for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = Stored(colors[i]);
        }

        /// <summary>An 8-bit RGBA PNG, top row first.</summary>
        public byte[] EncodeToPNG() { return Png.Encode(m_Pixels, m_Width, m_Height); }
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// This stub has no factory, so texture stays null and rect stays an all-zero rect. Unity
        /// builds sprites through Sprite.Create, which sets both.
        /// </summary>
        private Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
    }

    public static class RectTransformUtility
    {
        /// <summary>World space is screen space here, so the point is just brought into the rect's local space.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 p = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, rect.position.z));
            localPoint = new Vector2(p.x, p.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam = null)
        {
            Vector2 local;
            if (rect == null || !ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
            Rect r = rect.rect;
            return local.x >= r.xMin && local.x <= r.xMax && local.y >= r.yMin && local.y <= r.yMax;
        }
    }

    /// <summary>
    /// The plain renderer: each active, enabled Graphic below a drawn canvas, in hierarchy order, fills its mesh
    /// triangles with its vertex colours times the CanvasGroup alphas above it, clipped by RectMask2Ds above it.
    /// </summary>
    internal static class UIRender
    {
        internal static RectTransform RectTransformOf(Component c)
        {
            if (c == null || c.gameObject == null) return null;
            RectTransform rt = c.transform as RectTransform;
            return rt != null ? rt : c.gameObject.AddComponent<RectTransform>();
        }

        internal static Material NewMaterial() { return new Material(Shader.Find("UI/Default")); }

        internal static void CallMessage(Component c, string name)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) { m.Invoke(c, null); return; }
            }
        }

        /// <summary>Active, enabled root canvases meeting the condition, in drawing order (sortingOrder, then hierarchy).</summary>
        internal static List<Canvas> Canvases(Func<Canvas, bool> which)
        {
            List<Canvas> list = new List<Canvas>();
            foreach (GameObject root in GameObject.Roots()) CollectCanvases(root.transform, which, list);
            List<Canvas> sorted = new List<Canvas>(list);
            sorted.Sort((a, b) =>
            {
                int c = a.sortingOrder.CompareTo(b.sortingOrder);
                return c != 0 ? c : list.IndexOf(a).CompareTo(list.IndexOf(b));
            });
            return sorted;
        }

        private static void CollectCanvases(Transform t, Func<Canvas, bool> which, List<Canvas> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            Canvas c = t.GetComponent<Canvas>();
            if (c != null && c.enabled)
            {
                if (which(c)) list.Add(c);
                return; // nested canvases draw with their root
            }
            for (int i = 0; i < t.childCount; i++) CollectCanvases(t.GetChild(i), which, list);
        }

        /// <summary>Canvases that reach the screen: camera ones (camera with no target, or none) first, then overlay ones.</summary>
        internal static List<Canvas> ScreenCanvases()
        {
            List<Canvas> list = Canvases(c => c.renderMode != RenderMode.ScreenSpaceOverlay &&
                (c.worldCamera == null || (c.worldCamera.isActiveAndEnabled && c.worldCamera.targetTexture == null)));
            list.AddRange(Canvases(c => c.renderMode == RenderMode.ScreenSpaceOverlay));
            return list;
        }

        /// <summary>Active, enabled graphics of the canvases, in drawing order.</summary>
        internal static List<Graphic> Graphics(List<Canvas> canvases)
        {
            List<Graphic> list = new List<Graphic>();
            foreach (Canvas c in canvases) CollectGraphics(c.transform, list);
            return list;
        }

        private static void CollectGraphics(Transform t, List<Graphic> list)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Graphic g in t.GetComponents<Graphic>())
                if (g.isActiveAndEnabled) list.Add(g);
            for (int i = 0; i < t.childCount; i++) CollectGraphics(t.GetChild(i), list);
        }

        /// <summary>Product of the enabled CanvasGroup alphas on the object and above.</summary>
        internal static float GroupAlpha(Transform from)
        {
            float a = 1f;
            for (Transform t = from; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    a *= g.alpha;
                }
            }
            return a;
        }

        private static bool ClipRect(Transform from, out float xMin, out float yMin, out float xMax, out float yMax)
        {
            xMin = yMin = float.MinValue; xMax = yMax = float.MaxValue;
            Vector3[] corners = new Vector3[4];
            for (Transform t = from; t != null; t = t.parent)
            {
                RectMask2D m = t.GetComponent<RectMask2D>();
                if (m == null || !m.isActiveAndEnabled || m.rectTransform == null) continue;
                m.rectTransform.GetWorldCorners(corners);
                float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
                foreach (Vector3 p in corners) { x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y); }
                xMin = Math.Max(xMin, x0); yMin = Math.Max(yMin, y0); xMax = Math.Min(xMax, x1); yMax = Math.Min(yMax, y1);
            }
            return xMin < xMax && yMin < yMax;
        }

        /// <summary>The screen as the player sees it: main camera background, then the canvases that reach the screen.</summary>
        internal static Color[] RenderScreen()
        {
            int w = Screen.width, h = Screen.height;
            Color[] buffer = new Color[w * h];
            Camera cam = Camera.main;
            Color bg = cam != null ? cam.backgroundColor : new Color(0f, 0f, 0f, 1f);
            bg = new Color(bg.r, bg.g, bg.b, 1f);
            for (int i = 0; i < buffer.Length; i++) buffer[i] = bg;
            Draw(buffer, w, h, ScreenCanvases());
            return buffer;
        }

        internal static void Draw(Color[] buffer, int w, int h, List<Canvas> canvases)
        {
            int[] stamp = new int[w * h];
            int id = 0;
            VertexHelper vh = new VertexHelper();
            foreach (Graphic g in Graphics(canvases))
            {
                id++;
                if (g is Text || g.rectTransform == null) continue;
                float alpha = GroupAlpha(g.transform) * g.fadeAlpha;
                g.Rebuild(vh);
                if (alpha <= 0f || vh.indices.Count == 0) continue;
                float cx0, cy0, cx1, cy1;
                if (!ClipRect(g.transform, out cx0, out cy0, out cx1, out cy1)) continue;
                int n = vh.verts.Count;
                Vector2[] pos = new Vector2[n];
                Color[] col = new Color[n];
                for (int i = 0; i < n; i++)
                {
                    Vector3 p = g.rectTransform.TransformPoint(vh.verts[i].position);
                    pos[i] = new Vector2(p.x, p.y);
                    Color32 c = vh.verts[i].color;
                    col[i] = new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
                }
                for (int k = 0; k + 2 < vh.indices.Count; k += 3)
                {
                    int a = vh.indices[k], b = vh.indices[k + 1], c = vh.indices[k + 2];
                    if (a >= n || b >= n || c >= n) continue;
                    Triangle(buffer, stamp, id, w, h, pos[a], pos[b], pos[c], col[a], col[b], col[c], alpha, cx0, cy0, cx1, cy1);
                }
            }
        }

        // Fills the pixels whose centres lie in the triangle; a pixel is filled once per graphic.
        private static void Triangle(Color[] buf, int[] stamp, int id, int w, int h, Vector2 a, Vector2 b, Vector2 c,
            Color ca, Color cb, Color cc, float alpha, float cx0, float cy0, float cx1, float cy1)
        {
            float area = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
            if (Math.Abs(area) < 1e-8f) return;
            float minX = Math.Max(Math.Max(Math.Min(a.x, Math.Min(b.x, c.x)), cx0), 0f);
            float maxX = Math.Min(Math.Min(Math.Max(a.x, Math.Max(b.x, c.x)), cx1), w);
            float minY = Math.Max(Math.Max(Math.Min(a.y, Math.Min(b.y, c.y)), cy0), 0f);
            float maxY = Math.Min(Math.Min(Math.Max(a.y, Math.Max(b.y, c.y)), cy1), h);
            int x0 = (int)Math.Floor(minX), x1 = (int)Math.Ceiling(maxX), y0 = (int)Math.Floor(minY), y1 = (int)Math.Ceiling(maxY);
            for (int y = Math.Max(y0, 0); y < Math.Min(y1, h); y++)
            {
                float py = y + 0.5f;
                if (py < cy0 || py > cy1) continue;
                for (int x = Math.Max(x0, 0); x < Math.Min(x1, w); x++)
                {
                    float px = x + 0.5f;
                    if (px < cx0 || px > cx1) continue;
                    float w0 = ((b.x - px) * (c.y - py) - (b.y - py) * (c.x - px)) / area;
                    float w1 = ((c.x - px) * (a.y - py) - (c.y - py) * (a.x - px)) / area;
                    float w2 = 1f - w0 - w1;
                    const float e = -1e-5f;
                    if (w0 < e || w1 < e || w2 < e) continue;
                    int i = y * w + x;
                    if (stamp[i] == id) continue;
                    stamp[i] = id;
                    float sa = (ca.a * w0 + cb.a * w1 + cc.a * w2) * alpha;
                    if (sa <= 0f) continue;
                    if (sa > 1f) sa = 1f;
                    float sr = ca.r * w0 + cb.r * w1 + cc.r * w2, sg = ca.g * w0 + cb.g * w1 + cc.g * w2, sb = ca.b * w0 + cb.b * w1 + cc.b * w2;
                    Color d = buf[i];
                    buf[i] = new Color(sr * sa + d.r * (1f - sa), sg * sa + d.g * (1f - sa), sb * sa + d.b * (1f - sa), sa + d.a * (1f - sa));
                }
            }
        }
    }

    internal static class Png
    {
        private static uint[] s_Crc;

        internal static byte[] Encode(Color[] pixels, int w, int h)
        {
            byte[] raw = new byte[(w * 4 + 1) * h];
            int o = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[o++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color c = pixels[y * w + x];
                    raw[o++] = ToByte(c.r); raw[o++] = ToByte(c.g); raw[o++] = ToByte(c.b); raw[o++] = ToByte(c.a);
                }
            }
            byte[] idat;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Fastest, true)) z.Write(raw, 0, raw.Length);
                idat = ms.ToArray();
            }
            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                byte[] ihdr = new byte[13];
                WriteBigEndian(ihdr, 0, (uint)w); WriteBigEndian(ihdr, 4, (uint)h);
                ihdr[8] = 8; ihdr[9] = 6; ihdr[10] = 0; ihdr[11] = 0; ihdr[12] = 0;
                Chunk(png, "IHDR", ihdr);
                Chunk(png, "IDAT", idat);
                Chunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private static byte ToByte(float v) { return (byte)Math.Round(Math.Clamp(v, 0f, 1f) * 255f); }
        private static void WriteBigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4]; WriteBigEndian(len, 0, (uint)data.Length);
            s.Write(len, 0, 4);
            byte[] t = System.Text.Encoding.ASCII.GetBytes(type);
            s.Write(t, 0, 4);
            s.Write(data, 0, data.Length);
            uint crc = Crc(Crc(0xFFFFFFFFu, t), data) ^ 0xFFFFFFFFu;
            byte[] c = new byte[4]; WriteBigEndian(c, 0, crc);
            s.Write(c, 0, 4);
        }

        private static uint Crc(uint crc, byte[] data)
        {
            if (s_Crc == null)
            {
                uint[] table = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    table[n] = c;
                }
                s_Crc = table;
            }
            foreach (byte b in data) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return crc;
        }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>The sprite's rect in its texture as UVs: (xMin, yMin, xMax, yMax).</summary>
        public static Vector4 GetOuterUV(Sprite sprite)
        {
            if (sprite == null || sprite.texture == null || sprite.texture.width == 0 || sprite.texture.height == 0)
                return new Vector4(0f, 0f, 1f, 1f);
            float tw = sprite.texture.width, th = sprite.texture.height;
            Rect r = sprite.rect;
            return new Vector4(r.xMin / tw, r.yMin / th, r.xMax / tw, r.yMax / th);
        }
    }
}
