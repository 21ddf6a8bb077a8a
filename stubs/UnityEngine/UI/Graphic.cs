// Stand-in for the Unity engine: UI graphics (Graphic, MaskableGraphic, Image, Text, VertexHelper, RectMask2D, LayoutRebuilder). Not the engine; only what the game calls.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface IMaterialModifier { Material GetModifiedMaterial(Material baseMaterial); }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>The mesh a Graphic fills in OnPopulateMesh: vertices in the graphic's local space and triangles.</summary>
    public class VertexHelper
    {
        internal readonly List<UIVertex> verts = new List<UIVertex>();
        internal readonly List<int> indices = new List<int>();

        public int currentVertCount { get { return verts.Count; } }
        public void Clear() { verts.Clear(); indices.Clear(); }
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }
        public void AddTriangle(int idx0, int idx1, int idx2) { indices.Add(idx0); indices.Add(idx1); indices.Add(idx2); }
    }

    /// <summary>
    /// A drawn UI element: its mesh comes from OnPopulateMesh (by default a quad of its rect in its colour),
    /// it is drawn by UIRender in hierarchy order and hit by the host's pointer when raycastTarget is set.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        protected static Material s_DefaultUI;
        protected static Texture2D s_WhiteTexture = new Texture2D(1, 1);

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;
        [SerializeField] private bool m_RaycastTarget = true;

        internal float fadeAlpha = 1f;          // CrossFadeAlpha (the canvas renderer's alpha)
        internal bool materialDirty = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        /// <summary>UI objects have a RectTransform (added on first use when the object was made with a plain Transform).</summary>
        public RectTransform rectTransform { get { return UIRender.RectTransformOf(this); } }

        public static Material defaultGraphicMaterial
        {
            get { if (s_DefaultUI == null) s_DefaultUI = UIRender.NewMaterial(); return s_DefaultUI; }
        }
        public virtual Material defaultMaterial { get { return defaultGraphicMaterial; } }
        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultMaterial; }
            set { m_Material = value; SetMaterialDirty(); }
        }
        /// <summary>The material after every IMaterialModifier on this object has had its say.</summary>
        public virtual Material materialForRendering
        {
            get
            {
                Material m = material;
                foreach (Component c in GetComponents<Component>())
                {
                    IMaterialModifier mod = c as IMaterialModifier;
                    if (mod == null) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.isActiveAndEnabled) continue;
                    m = mod.GetModifiedMaterial(m);
                }
                return m;
            }
        }
        public virtual Texture mainTexture { get { return s_WhiteTexture; } }

        public virtual void SetAllDirty() { SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { materialDirty = true; }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { fadeAlpha = Mathf.Clamp01(alpha); }

        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform != null ? rectTransform.rect : new Rect(0, 0, 0, 0);
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        /// <summary>Builds the mesh as the canvas would before drawing, and the material if it is dirty.</summary>
        internal void Rebuild(VertexHelper vh)
        {
            if (materialDirty) { materialDirty = false; _ = materialForRendering; }
            vh.Clear();
            OnPopulateMesh(vh);
        }

        /// <summary>Whether the CanvasGroups and ICanvasRaycastFilters on this object and above let the point through.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (Component c in t.GetComponents<Component>())
                {
                    ICanvasRaycastFilter filter = c as ICanvasRaycastFilter;
                    if (filter == null) continue;
                    Behaviour b = c as Behaviour;
                    if (b != null && !b.isActiveAndEnabled) continue;
                    if (!filter.IsRaycastLocationValid(sp, eventCamera)) return false;
                }
            }
            return true;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum OriginVertical { Bottom, Top }

        [SerializeField] private int m_FillOrigin;

        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; SetVerticesDirty(); } }
    }

    /// <summary>Holds a string; draws nothing (no fonts here), but still takes raycasts over its rect.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = string.Empty;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? string.Empty;
                if (m_Text == v) return;
                m_Text = v;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    /// <summary>Clips the drawing of the graphics below it to its rect, and raycasts outside its rect.</summary>
    public class RectMask2D : UIBehaviour, ICanvasRaycastFilter
    {
        /// <summary>UI objects have a RectTransform (added on first use when the object was made with a plain Transform).</summary>
        public RectTransform rectTransform { get { return UIRender.RectTransformOf(this); } }

        public virtual bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
        {
            if (!isActiveAndEnabled || rectTransform == null) return true;
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, sp, eventCamera);
        }
    }

    /// <summary>No layout groups here: layout is whatever positions MainScene set, so a rebuild changes nothing.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
