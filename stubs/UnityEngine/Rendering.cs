// Unity engine stand-in: renderers, materials, textures, meshes, cameras and lights. Nothing is
// drawn; these keep the values the scripts set and read back.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

        /// <summary>
        /// Unlike Unity, whose Shader.Find gives null for a name it cannot find, this stub makes
        /// and caches a shader for any name, so the result is never null.
        /// </summary>
        public static Shader Find(string name)
        {
            Shader shader;
            if (!s_shaders.TryGetValue(name, out shader))
            {
                shader = new Shader();
                shader.name = name;
                s_shaders[name] = shader;
            }
            return shader;
        }

        public bool isSupported
        {
            // Fixed at true in this stub, while Unity reports whether the shader runs on the
            // current hardware.
            get { return true; }
        }
    }

    public class Material : Object
    {
        private Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        private Dictionary<string, float> m_floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_scales = new Dictionary<string, Vector2>();

        public Shader shader;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            CopyValues(source);
        }

        private void CopyValues(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_floats = new Dictionary<string, float>(source.m_floats);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
            m_offsets = new Dictionary<string, Vector2>(source.m_offsets);
            m_scales = new Dictionary<string, Vector2>(source.m_scales);
        }

        internal override Object CloneAsset()
        {
            Material copy = new Material(this);
            copy.name = name + "(Clone)";
            return copy;
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { Texture t; m_textures.TryGetValue("_MainTex", out t); return t; }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public int passCount
        {
            // Always 1 here, whereas Unity gives the number of passes in the shader.
            get { return 1; }
        }

        public Color GetColor(string propertyName)
        {
            Color c;
            return m_colors.TryGetValue(propertyName, out c) ? c : Color.white;
        }

        public void SetColor(string propertyName, Color color)
        {
            m_colors[propertyName] = color;
        }

        public void SetFloat(string propertyName, float value)
        {
            m_floats[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            m_textures[propertyName] = texture;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            m_offsets[propertyName] = offset;
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            m_scales[propertyName] = scale;
        }

        public bool HasProperty(string propertyName)
        {
            // "_Color" and "_MainTex" count as present whatever the shader is, while Unity asks
            // the shader itself.
            return propertyName == "_Color" || propertyName == "_MainTex" || m_colors.ContainsKey(propertyName)
                || m_floats.ContainsKey(propertyName) || m_textures.ContainsKey(propertyName);
        }

        public bool SetPass(int pass)
        {
            // Renders nothing and always succeeds, unlike Unity.
            return true;
        }
    }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;

        public virtual int width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public virtual int height
        {
            get { return m_height; }
            set { m_height = value; }
        }
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D(int width, int height)
        {
            m_width = width;
            m_height = height;
        }

        public void SetPixels(Color[] colors)
        {
            m_pixels = colors;
        }

        /// <summary>
        /// Empty: there is no GPU copy to upload the pixels to.
        /// </summary>
        public void Apply()
        {
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public byte[] EncodeToPNG()
        {
            // Gives an empty array, while Unity returns PNG-encoded image bytes.
            return new byte[0];
        }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        /// <summary>
        /// Depth and format are ignored here.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_width = width;
            m_height = height;
        }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32)
        {
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return new RenderTexture(width, height, 0);
        }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            return new RenderTexture(width, height, depthBuffer);
        }

        /// <summary>
        /// Does nothing in this stub; there is no pool of temporary textures.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
        }

        public void Release()
        {
        }
    }

    public class Renderer : Component
    {
        private bool m_enabled = true;
        private Material[] m_materials = new Material[0];
        private bool m_materialsInstanced;
        internal Bounds m_localBounds = new Bounds(Vector3.zero, Vector3.one);

        public bool enabled
        {
            get { return m_enabled; }
            set { m_enabled = value; }
        }

        // Reading material gives the renderer its own copy, as the engine does.
        public Material material
        {
            get
            {
                InstanceMaterials();
                return m_materials.Length > 0 ? m_materials[0] : null;
            }
            set
            {
                if (m_materials.Length == 0)
                    m_materials = new Material[1];
                m_materials[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                InstanceMaterials();
                return (Material[])m_materials.Clone();
            }
            set { m_materials = (Material[])value.Clone(); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = (Material[])value.Clone(); m_materialsInstanced = false; }
        }

        private void InstanceMaterials()
        {
            if (m_materialsInstanced)
                return;
            m_materialsInstanced = true;
            for (int i = 0; i < m_materials.Length; i++)
            {
                if (m_materials[i] != null)
                    m_materials[i] = (Material)m_materials[i].CloneAsset();
            }
            if (m_materials.Length == 0)
                m_materials = new Material[] { new Material(Shader.Find("Diffuse")) };
        }

        // World bounds: the renderer's local box moved and scaled by its transform.
        public Bounds bounds
        {
            get
            {
                // Rotation does not enter the size, so a rotated renderer gives a smaller box than
                // Unity's world-space box around the rotated bounds.
                Vector3 scale = transform.lossyScale;
                Vector3 size = new Vector3(Math.Abs(m_localBounds.size.x * scale.x), Math.Abs(m_localBounds.size.y * scale.y), Math.Abs(m_localBounds.size.z * scale.z));
                return new Bounds(transform.TransformPoint(m_localBounds.center), size);
            }
        }

        internal override void CopyFrom(Component source, Func<object, object> remap)
        {
            EngineRuntime.CopyEngineFields(source, this, remap);
            m_materialsInstanced = false;
            m_materials = (Material[])((Renderer)source).m_materials.Clone();
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh;
        public Transform[] bones = new Transform[0];
    }

    public class TrailRenderer : Renderer
    {
        public float time;
    }

    public class LineRenderer : Renderer
    {
        private readonly Dictionary<int, Vector3> m_positions = new Dictionary<int, Vector3>();
        private float m_startWidth;
        private float m_endWidth;

        public void SetPosition(int index, Vector3 position)
        {
            m_positions[index] = position;
        }

        public void SetWidth(float start, float end)
        {
            m_startWidth = start;
            m_endWidth = end;
        }

    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public int[] triangles = new int[0];
        public int subMeshCount = 1;

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            triangles = new int[0];
        }

        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
        {
            // mergeSubMeshes and useMatrices are ignored, so the transforms are applied even when
            // useMatrices is false, unlike Unity.
            CombineMeshes(combine);
        }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> u = new List<Vector2>();
            List<int> t = new List<int>();
            // Vertex colors are not combined, so the combined mesh keeps whatever colors it had
            // before.
            foreach (CombineInstance ci in combine)
            {
                if (ci.mesh == null)
                    continue;
                int offset = v.Count;
                foreach (Vector3 p in ci.mesh.vertices)
                    v.Add(ci.transform.MultiplyPoint3x4(p));
                u.AddRange(ci.mesh.uv);
                foreach (int i in ci.mesh.triangles)
                    t.Add(i + offset);
            }
            vertices = v.ToArray();
            uv = u.ToArray();
            triangles = t.ToArray();
        }

    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class MeshFilter : Component
    {
        private Mesh m_mesh;

        public Mesh mesh
        {
            get
            {
                if (m_mesh == null)
                    m_mesh = new Mesh();
                return m_mesh;
            }
            set { m_mesh = value; }
        }

        public Mesh sharedMesh
        {
            get { return m_mesh; }
            set { m_mesh = value; }
        }
    }

    public class Camera : Behaviour
    {
        private float m_aspect = -1f;

        public float fieldOfView = 60f;
        public float farClipPlane = 1000f;
        public float orthographicSize = 5f;
        public bool orthographic;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture;
        public float depth;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineRuntime.SceneObjects())
                {
                    if (go.CompareTag("MainCamera") && go.activeInHierarchy)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.enabled)
                            return c;
                    }
                }
                return null;
            }
        }

        // Follows the viewport's shape on the screen until a script sets it.
        public float aspect
        {
            get
            {
                if (m_aspect > 0f)
                    return m_aspect;
                float h = rect.height * Screen.height;
                return h > 0f ? rect.width * Screen.width / h : 1f;
            }
            set { m_aspect = value; }
        }

        // Viewport position of a world point, for the orthographic view the game sets up.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            // The orthographic flag and fieldOfView are ignored, so a perspective camera gets this
            // mapping too, unlike Unity.
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = orthographicSize;
            float halfWidth = halfHeight * aspect;
            return new Vector3(local.x / (2f * halfWidth) + 0.5f, local.y / (2f * halfHeight) + 0.5f, local.z);
        }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
    }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public int cullingMask = -1;
    }

    public static class Graphics
    {
        // Drawn textures are recorded with the GUI pass they belong to.
        public static void DrawTexture(Rect screenRect, Texture texture, Material mat)
        {
            GUI.RecordTexture(screenRect, texture);
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
            GUI.RecordTexture(screenRect, texture);
        }

        /// <summary>
        /// Copies nothing, unlike Unity.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }
    }

    /// <summary>
    /// Every call here is empty, so no immediate-mode drawing takes place.
    /// </summary>
    public static class GL
    {
        public const int QUADS = 7;

        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
        }

        public static void Begin(int mode)
        {
        }

        public static void End()
        {
        }

        public static void Vertex3(float x, float y, float z)
        {
        }

        public static void MultiTexCoord(int unit, Vector3 v)
        {
        }

        public static void Color(Color c)
        {
        }

        public static void PushMatrix()
        {
        }

        public static void PopMatrix()
        {
        }

        public static void LoadOrtho()
        {
        }
    }
}
