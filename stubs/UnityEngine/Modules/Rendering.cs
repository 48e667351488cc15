// Stand-in for Unity's rendering components (renderers, particles, camera, projector, text mesh, canvas): they hold values.
using System;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material m_Material;

        public bool enabled = true;

        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        // Like Unity: the first read gives this renderer its own copy of the shared material (a clone of the
        // renderer makes its own copy again).
        public Material material
        {
            get
            {
                if (m_Material == null || m_Material.m_Owner != this)
                {
                    m_Material = m_Material != null ? new Material(m_Material) : new Material(Shader.Find("Standard"));
                    m_Material.m_Owner = this;
                }
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>
        /// The bounds are a point at the transform's position. Unity's bounds enclose the drawn
        /// mesh.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 size = Vector3.Scale(sprite.rect.size / sprite.pixelsPerUnit, transform.lossyScale);
                // The box is centred on the transform and ignores the sprite's pivot and the
                // rotation. Unity's sprite bounds follow both.
                return new Bounds(transform.position, new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)));
            }
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;

        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        bool m_Playing;
        bool m_Emitting = true;

        public Color startColor = Color.white;
        public float startLifetime = 5f;

        public bool isPlaying { get { return m_Playing; } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play(bool withChildren = true) { ForEach(withChildren, p => p.m_Playing = true); }
        public void Stop(bool withChildren = true) { ForEach(withChildren, p => p.m_Playing = false); }
        public void Pause(bool withChildren = true) { Stop(withChildren); }
        public void Clear() { }

        // Unity advances the particles by t and leaves the system paused; nothing is drawn here.
        public void Simulate(float t, bool withChildren = true, bool restart = true) { Pause(withChildren); }

        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren) { action(this); return; }
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) action(p);
        }

        // Like Unity's module: a handle on its particle system, so setting a copy changes the system.
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public bool enabled
            {
                get { return m_System.m_Emitting; }
                set { m_System.m_Emitting = value; }
            }
        }
    }

    // Copies nothing: rendering is not simulated.
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        float m_Aspect = -1f;

        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        public float aspect
        {
            get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; }
            set { m_Aspect = value; }
        }

        /// <summary>
        /// Nothing is drawn, so targetTexture keeps its contents. Unity renders the camera's view
        /// into it.
        /// </summary>
        public void Render() { }

        // Half the view's height and width at distance 1 (perspective) or in world units (orthographic).
        Vector2 HalfExtent
        {
            get
            {
                float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(h * aspect, h);
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtent;
            float d = orthographic ? 1f : local.z;
            return new Vector3(local.x / (d * half.x) * 0.5f + 0.5f, local.y / (d * half.y) * 0.5f + 0.5f, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtent;
            float d = orthographic ? 1f : position.z;
            Vector3 local = new Vector3((position.x * 2f - 1f) * half.x * d, (position.y * 2f - 1f) * half.y * d, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 v = new Vector3(position.x / pixelWidth, position.y / pixelHeight, nearClipPlane);
            Vector3 origin = ViewportToWorldPoint(v);
            Vector3 direction = orthographic ? transform.rotation * Vector3.forward : origin - transform.position;
            return new Ray(origin, direction);
        }
    }

    public class Projector : Behaviour
    {
        public int ignoreLayers;
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum TextAlignment { Left, Center, Right }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public Color color = Color.white;
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
