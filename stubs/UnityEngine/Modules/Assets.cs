// Stand-in for Unity's render assets: Material, Shader, textures, Sprite, Mesh, MeshFilter, Font. They hold their data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();

        Shader() { }

        // No shader files exist here: every name gives one Shader object of that name.
        public static Shader Find(string name)
        {
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s) || s == null) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_Ids.TryGetValue(name, out id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();
        readonly HashSet<string> m_Keywords = new HashSet<string>();

        internal Renderer m_Owner;

        public Shader shader;
        public int renderQueue = 2000;

        Material() { }

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            m_Properties = new Dictionary<int, object>(source.m_Properties);
            m_Keywords = new HashSet<string>(source.m_Keywords);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        T Get<T>(int id)
        {
            object v;
            return m_Properties.TryGetValue(id, out v) && v is T ? (T)v : default(T);
        }

        /// <summary>
        /// This is true only after a value was set on this material. Unity asks the shader whether
        /// it declares the property. Reading an unset property gives the type's default (clear
        /// black for a color, null for a texture), not the shader's default.
        /// </summary>
        public bool HasProperty(string name) { return m_Properties.ContainsKey(Shader.PropertyToID(name)); }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public void SetColor(string name, Color value) { m_Properties[Shader.PropertyToID(name)] = value; }
        public float GetFloat(string name) { return Get<float>(Shader.PropertyToID(name)); }
        public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
        public void SetFloat(int nameID, float value) { m_Properties[nameID] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }
        public void SetTexture(string name, Texture value) { m_Properties[Shader.PropertyToID(name)] = value; }

        public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_Keywords.Contains(keyword); }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        protected int m_Width = 1, m_Height = 1;

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public class Texture2D : Texture
    {
        Color32[] m_Pixels;
        TextureFormat m_Format;
        bool m_MipChain;

        Texture2D() : this(1, 1) { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Format = textureFormat;
            m_MipChain = mipChain;
            Resize(width, height);
        }

        void Resize(int w, int h)
        {
            m_Width = Math.Max(1, w);
            m_Height = Math.Max(1, h);
            m_Pixels = new Color32[m_Width * m_Height];
        }

        public TextureFormat format { get { return m_Format; } }

        public int mipmapCount
        {
            get { return m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(m_Width, m_Height), 2)) : 1; }
        }

        // Coordinates outside the texture are clamped to its edge.
        int Index(int x, int y) { return Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1); }

        public Color GetPixel(int x, int y) { return m_Pixels[Index(x, y)]; }
        public void SetPixel(int x, int y, Color color) { m_Pixels[Index(x, y)] = color; }
        public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != m_Pixels.Length) throw new ArgumentException("SetPixels32: array size does not match the texture");
            Array.Copy(colors, m_Pixels, colors.Length);
        }

        public void Apply() { }

        // Nothing is rendered here, so there are no pixels to read back from the screen or RenderTexture.active.
        public void ReadPixels(Rect source, int destX, int destY) { }

        // The raw RGBA bytes, four per pixel, rows from the bottom.
        public byte[] GetRawTextureData()
        {
            // This always gives four bytes per pixel in RGBA order, whatever format was given, and
            // only the top mip level. Unity returns the bytes in the texture's own format (three
            // per pixel for RGB24, alpha first for ARGB32) and includes every mip level.
            byte[] data = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                data[i * 4] = m_Pixels[i].r;
                data[i * 4 + 1] = m_Pixels[i].g;
                data[i * 4 + 2] = m_Pixels[i].b;
                data[i * 4 + 3] = m_Pixels[i].a;
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            // This reads the same RGBA layout that GetRawTextureData writes, so data from an RGB24
            // texture or with mip levels is not read as Unity would read it. Bytes past the first
            // width*height*4 are ignored.
            if (data.Length < m_Pixels.Length * 4) throw new ArgumentException("LoadRawTextureData: not enough data provided");
            for (int i = 0; i < m_Pixels.Length; i++)
                m_Pixels[i] = new Color32(data[i * 4], data[i * 4 + 1], data[i * 4 + 2], data[i * 4 + 3]);
        }

        // No PNG encoder here: the raw RGBA bytes stand in for the encoded image.
        public byte[] EncodeToPNG() { return GetRawTextureData(); }

        // Places the textures in rows (no scaling; parts past maximumAtlasSize are cut off), copies their
        // pixels into this texture and returns each one's rectangle in UV space.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize)
        {
            int[] px = new int[textures.Length], py = new int[textures.Length];
            int x = 0, y = 0, rowHeight = 0, w = 1;
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                if (x > 0 && x + t.width > maximumAtlasSize) { x = 0; y += rowHeight + padding; rowHeight = 0; }
                px[i] = x;
                py[i] = y;
                x += t.width + padding;
                rowHeight = Math.Max(rowHeight, t.height);
                w = Math.Max(w, x - padding);
            }
            Resize(Math.Min(w, maximumAtlasSize), Math.Min(y + rowHeight, maximumAtlasSize));
            Rect[] rects = new Rect[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                for (int ty = 0; ty < t.height && py[i] + ty < m_Height; ty++)
                    for (int tx = 0; tx < t.width && px[i] + tx < m_Width; tx++)
                        m_Pixels[(py[i] + ty) * m_Width + px[i] + tx] = t.m_Pixels[ty * t.m_Width + tx];
                rects[i] = new Rect((float)px[i] / m_Width, (float)py[i] / m_Height, (float)t.width / m_Width, (float)t.height / m_Height);
            }
            return rects;
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        RenderTexture() { }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; private set; }
        public RenderTextureFormat format { get; private set; }

        /// <summary>
        /// This allocates nothing and always returns true; Release likewise frees nothing.
        /// </summary>
        public bool Create() { return true; }
        public void Release() { }
    }

    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        float m_PixelsPerUnit = 100f;

        Sprite() : this(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f)) { }

        Sprite(Texture2D texture, Rect rect) { m_Texture = texture; m_Rect = rect; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            // The pivot argument is dropped, and this Sprite has no pivot property, unlike
            // Unity's.
            return new Sprite(texture, rect) { m_PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture { get { return m_Texture; } }
        public Rect rect { get { return m_Rect; } }
        public float pixelsPerUnit { get { return m_PixelsPerUnit; } }
    }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0], m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0], m_Uv2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];

        internal MeshFilter m_Owner;

        public Bounds bounds;

        public Mesh() { }

        // Like Unity, the arrays are copied in and out.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { m_Normals = (Vector3[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { m_Uv = (Vector2[])value.Clone(); } }
        public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { m_Uv2 = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { m_Colors = (Color[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
        public int vertexCount { get { return m_Vertices.Length; } }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Uv = new Vector2[0];
            m_Uv2 = new Vector2[0];
            m_Colors = new Color[0];
            m_Triangles = new int[0];
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Each vertex gets the normalized sum of its triangles' (area-weighted) face normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        internal Mesh Copy(MeshFilter owner)
        {
            return new Mesh
            {
                m_Owner = owner, name = name + " Instance", bounds = bounds, m_Vertices = m_Vertices, m_Normals = m_Normals,
                m_Uv = m_Uv, m_Uv2 = m_Uv2, m_Colors = m_Colors, m_Triangles = m_Triangles
            };
        }
    }

    public class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // Like Unity: the first read gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null || m_Mesh.m_Owner != this) m_Mesh = m_Mesh != null ? m_Mesh.Copy(this) : new Mesh { m_Owner = this };
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public class Font : Object
    {
        public Material material;
    }
}
