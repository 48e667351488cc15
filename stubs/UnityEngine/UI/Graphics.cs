// Stand-in for UnityEngine.UI's graphics (Graphic, Image, RawImage, Text), the UI vertex stream and the mesh effects
// (Shadow, Outline). The graphics hold their values; the effects do their vertex work on a VertexHelper.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultMaterial;

        Material m_Material;
        Color m_Color = Color.white;

        public bool raycastTarget = true;

        public static Material defaultGraphicMaterial
        {
            get { return s_DefaultMaterial != null ? s_DefaultMaterial : (s_DefaultMaterial = new Material(Shader.Find("UI/Default"))); }
        }

        /// <summary>
        /// Unity also marks the vertices dirty when the color changes; this setter only stores it.
        /// </summary>
        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public virtual Material material
        {
            get { return m_Material != null ? m_Material : defaultGraphicMaterial; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Unity also marks layout and material dirty; here this only reaches the empty vertex
        /// call.
        /// </summary>
        public virtual void SetAllDirty() { SetVerticesDirty(); }
        /// <summary>
        /// Empty in this stub, whereas Unity registers the graphic for a mesh rebuild.
        /// </summary>
        public virtual void SetVerticesDirty() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        float m_FillAmount = 1f;

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
        public bool supportRichText = true;
    }

    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public int currentVertCount { get { return m_Verts.Count; } }

        public void Clear()
        {
            m_Verts.Clear();
            m_Indices.Clear();
        }

        public void AddVert(UIVertex v) { m_Verts.Add(v); }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            m_Indices.Add(idx0);
            m_Indices.Add(idx1);
            m_Indices.Add(idx2);
        }

        // The list holds whole triangles, three vertices each.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            for (int i = 0; i + 2 < verts.Count; i += 3)
            {
                int start = m_Verts.Count;
                m_Verts.Add(verts[i]);
                m_Verts.Add(verts[i + 1]);
                m_Verts.Add(verts[i + 2]);
                AddTriangle(start, start + 1, start + 2);
            }
        }

        // Every triangle's three vertices, in index order.
        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in m_Indices) stream.Add(m_Verts[i]);
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic { get { return GetComponent<Graphic>(); } }

        /// <summary>
        /// Unity's Graphic calls this on each mesh rebuild; this stub's Graphic builds no mesh, so
        /// it runs only when called directly.
        /// </summary>
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor = new Color(0f, 0f, 0f, 0.5f);
        /// <summary>
        /// A plain field here, whereas Unity's property caps each component at 600 and marks the
        /// graphic's vertices dirty when it changes.
        /// </summary>
        public Vector2 effectDistance = new Vector2(1f, -1f);
        public bool useGraphicAlpha = true;

        protected Shadow() { }

        // Appends an untouched copy of each vertex in [start, end) and turns the originals into the shadow: moved
        // by (x, y) and given color (its alpha scaled by the vertex's own when useGraphicAlpha).
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vt = verts[i];
                verts.Add(vt);
                vt.position = new Vector3(vt.position.x + x, vt.position.y + y, vt.position.z);
                Color32 c = color;
                if (useGraphicAlpha) c.a = (byte)(c.a * verts[i].color.a / 255);
                vt.color = c;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }

    public class Outline : Shadow
    {
        protected Outline() { }

        // Four shadow passes, one per diagonal, each on the copy the previous pass appended.
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            int start = 0, end = verts.Count;
            float x = effectDistance.x, y = effectDistance.y;
            float[] dx = { x, x, -x, -x }, dy = { y, -y, y, -y };
            for (int pass = 0; pass < 4; pass++)
            {
                ApplyShadowZeroAlloc(verts, effectColor, start, end, dx[pass], dy[pass]);
                start = end;
                end = verts.Count;
            }
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
    }
}
