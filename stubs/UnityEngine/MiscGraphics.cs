// Stand-in for Unity's graphics objects (UnityEngine): Shader, Material, Mesh, BoneWeight,
// Texture, Texture2D, RenderTexture, the renderers, Light and FontStyle. Nothing is drawn; each
// keeps the values it is given. Texture2D really stores its pixels and can write them as a PNG.
// Missing art: a renderer without a material gets a blank one, and bounds come from a unit cube
// (or the mesh) placed by the object's transform.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextureFormat
    {
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        // Every name is found: the same Shader object for the same name.
        public static Shader Find(string name)
        {
            if (name == null)
                return null;
            Shader s;
            if (!shaders.TryGetValue(name, out s))
            {
                s = new Shader();
                s.name = name;
                shaders[name] = s;
            }
            return s;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        [SerializeField] private Shader m_Shader;
        [SerializeField] private Texture m_MainTexture;
        [SerializeField] private int m_RenderQueue = -1;

        private Material()
        {
        }

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        // A copy of another material (what a renderer's own material is made from).
        public Material(Material source)
        {
            m_Shader = source.m_Shader;
            m_MainTexture = source.m_MainTexture;
            m_RenderQueue = source.m_RenderQueue;
            foreach (KeyValuePair<string, Color> kv in source.colors)
                colors[kv.Key] = kv.Value;
            name = source.name;
        }

        // Missing art: a material without a shader reports a blank one named "Standard".
        public Shader shader
        {
            get
            {
                if (m_Shader == null)
                    m_Shader = Shader.Find("Standard");
                return m_Shader;
            }
            set { m_Shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return m_MainTexture; }
            set { m_MainTexture = value; }
        }

        // -1 means the shader's queue, here always the geometry queue 2000.
        public int renderQueue
        {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        // The shader is unknown, so a property exists once it is set; _Color and _MainTex always do.
        public bool HasProperty(string name)
        {
            return name == "_Color" || name == "_MainTex" || colors.ContainsKey(name);
        }

        // A colour never set is white for _Color and clear black otherwise.
        public Color GetColor(string name)
        {
            Color c;
            if (colors.TryGetValue(name, out c))
                return c;
            return name == "_Color" ? Color.white : Color.clear;
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }
    }

    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public float weight0 { get; set; }
    }

    public sealed class Mesh : Object
    {
        [SerializeField] private Vector3[] m_Vertices = new Vector3[0];
        [SerializeField] private int[] m_Triangles = new int[0];
        [SerializeField] private Vector2[] m_UV = new Vector2[0];
        [SerializeField] private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        [SerializeField] private Matrix4x4[] m_BindPoses = new Matrix4x4[0];

        public Mesh()
        {
        }

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])m_Triangles.Clone(); }
            set { m_Triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_BoneWeights.Clone(); }
            set { m_BoneWeights = value == null ? new BoneWeight[0] : (BoneWeight[])value.Clone(); }
        }

        public Matrix4x4[] bindposes
        {
            get { return (Matrix4x4[])m_BindPoses.Clone(); }
            set { m_BindPoses = value == null ? new Matrix4x4[0] : (Matrix4x4[])value.Clone(); }
        }

        // Vertex normals: each vertex gets the normalised sum of its triangles' face normals.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= n.Length || b >= n.Length || c >= n.Length)
                    continue;
                Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                n[a] += face;
                n[b] += face;
                n[c] += face;
            }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            Normals = n;
        }

        // What RecalculateNormals computed last, one per vertex.
        internal Vector3[] Normals { get; private set; }

        // The box around the vertices, in the mesh's own space.
        internal Bounds LocalBounds
        {
            get
            {
                if (m_Vertices.Length == 0)
                    return new Bounds(Vector3.zero, Vector3.zero);
                Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
                for (int i = 1; i < m_Vertices.Length; i++)
                    b.Encapsulate(m_Vertices[i]);
                return b;
            }
        }
    }

    public class Texture : Object
    {
        [SerializeField] private int m_Width;
        [SerializeField] private int m_Height;

        protected Texture()
        {
        }

        public virtual int width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        public virtual int height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }
    }

    // Pixels are kept row by row from the bottom row up, as the engine numbers them.
    public sealed class Texture2D : Texture
    {
        private Color[] pixels;
        private readonly TextureFormat m_Format;

        // A blank 2x2 texture, what a missing texture asset stands for.
        private Texture2D() : this(2, 2)
        {
        }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Texture size must not be negative");
            base.width = width;
            base.height = height;
            m_Format = format;
            pixels = new Color[width * height];
            Color blank = format == TextureFormat.RGB24 ? Color.black : Color.clear;
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = blank;
        }

        public TextureFormat format { get { return m_Format; } }

        // The size is fixed when the texture is made.
        public override int width
        {
            get { return base.width; }
            set { throw new NotSupportedException("Texture2D width cannot be set"); }
        }

        public override int height
        {
            get { return base.height; }
            set { throw new NotSupportedException("Texture2D height cannot be set"); }
        }

        // Coordinates outside the texture are clamped to its edge.
        public Color GetPixel(int x, int y)
        {
            int w = base.width, h = base.height;
            if (w == 0 || h == 0)
                return Color.clear;
            x = Mathf.Clamp(x, 0, w - 1);
            y = Mathf.Clamp(y, 0, h - 1);
            return pixels[y * w + x];
        }

        // Outside the texture nothing is written. Values are stored as 8-bit channels.
        public void SetPixel(int x, int y, Color color)
        {
            int w = base.width, h = base.height;
            if (x < 0 || y < 0 || x >= w || y >= h)
                return;
            pixels[y * w + x] = Store(color);
        }

        // u and v run 0 to 1 over the texture; the four nearest pixels are blended.
        public Color GetPixelBilinear(float u, float v)
        {
            int w = base.width, h = base.height;
            if (w == 0 || h == 0)
                return Color.clear;
            float px = u * w - 0.5f;
            float py = v * h - 0.5f;
            int x0 = Mathf.FloorToInt(px);
            int y0 = Mathf.FloorToInt(py);
            float fx = px - x0;
            float fy = py - y0;
            Color c00 = GetPixel(x0, y0);
            Color c10 = GetPixel(x0 + 1, y0);
            Color c01 = GetPixel(x0, y0 + 1);
            Color c11 = GetPixel(x0 + 1, y0 + 1);
            return Color.LerpUnclamped(Color.LerpUnclamped(c00, c10, fx), Color.LerpUnclamped(c01, c11, fx), fy);
        }

        // Only the full-size level (0) is kept.
        public Color[] GetPixels(int miplevel)
        {
            CheckLevel(miplevel);
            return (Color[])pixels.Clone();
        }

        public void SetPixels(Color[] colors, int miplevel)
        {
            CheckLevel(miplevel);
            if (colors == null || colors.Length != pixels.Length)
                throw new ArgumentException("SetPixels needs " + pixels.Length + " colors");
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = Store(colors[i]);
        }

        // Pixels are always ready; there is no graphics card to upload to.
        public void Apply()
        {
        }

        // Copies from the active render target, which is never drawn into: the area is cleared to
        // transparent black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int rw = (int)source.width;
            int rh = (int)source.height;
            for (int y = 0; y < rh; y++)
                for (int x = 0; x < rw; x++)
                    SetPixel(destX + x, destY + y, Color.clear);
        }

        // A PNG file: 8-bit RGBA (RGB for RGB24), rows from the top down, no interlace.
        public byte[] EncodeToPNG()
        {
            int w = base.width, h = base.height;
            bool alpha = m_Format != TextureFormat.RGB24;
            int channels = alpha ? 4 : 3;
            byte[] raw = new byte[h * (1 + w * channels)];
            int p = 0;
            for (int y = h - 1; y >= 0; y--)
            {
                raw[p++] = 0;
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    raw[p++] = c.r;
                    raw[p++] = c.g;
                    raw[p++] = c.b;
                    if (alpha)
                        raw[p++] = c.a;
                }
            }

            byte[] compressed;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZLibStream z = new ZLibStream(ms, CompressionLevel.Optimal, true))
                    z.Write(raw, 0, raw.Length);
                compressed = ms.ToArray();
            }

            using (MemoryStream png = new MemoryStream())
            {
                png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
                byte[] header = new byte[13];
                PutInt(header, 0, w);
                PutInt(header, 4, h);
                header[8] = 8;
                header[9] = (byte)(alpha ? 6 : 2);
                WriteChunk(png, "IHDR", header);
                WriteChunk(png, "IDAT", compressed);
                WriteChunk(png, "IEND", new byte[0]);
                return png.ToArray();
            }
        }

        private Color Store(Color c)
        {
            Color32 b = c;
            Color s = b;
            if (m_Format == TextureFormat.RGB24)
                s.a = 1f;
            return s;
        }

        private static void CheckLevel(int miplevel)
        {
            if (miplevel != 0)
                throw new ArgumentException("Only mip level 0 is kept");
        }

        private static void PutInt(byte[] b, int at, int v)
        {
            b[at] = (byte)(v >> 24);
            b[at + 1] = (byte)(v >> 16);
            b[at + 2] = (byte)(v >> 8);
            b[at + 3] = (byte)v;
        }

        private static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] len = new byte[4];
            PutInt(len, 0, data.Length);
            s.Write(len, 0, 4);
            byte[] body = new byte[4 + data.Length];
            for (int i = 0; i < 4; i++)
                body[i] = (byte)type[i];
            Array.Copy(data, 0, body, 4, data.Length);
            s.Write(body, 0, body.Length);
            byte[] crc = new byte[4];
            PutInt(crc, 0, (int)Crc32(body));
            s.Write(crc, 0, 4);
        }

        private static uint[] crcTable;

        private static uint Crc32(byte[] data)
        {
            if (crcTable == null)
            {
                uint[] t = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++)
                        c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    t[n] = c;
                }
                crcTable = t;
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = 0; i < data.Length; i++)
                crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }
    }

    public sealed class RenderTexture : Texture
    {
        private RenderTexture() : this(256, 256, 24, RenderTextureFormat.ARGB32)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        // The render target that ReadPixels copies from; null is the screen.
        public static RenderTexture active { get; set; }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private Material[] m_Materials;
        private Material[] instances;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        // The shared first material. Missing art: a renderer with none gets a blank material
        // named after its object.
        public Material sharedMaterial
        {
            get
            {
                if (m_Materials == null || m_Materials.Length == 0)
                    m_Materials = new Material[1];
                if (m_Materials[0] == null)
                {
                    Material blank = new Material(Shader.Find("Standard"));
                    blank.name = gameObject != null ? gameObject.name : "";
                    m_Materials[0] = blank;
                }
                return m_Materials[0];
            }
            set
            {
                if (m_Materials == null || m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
                instances = null;
            }
        }

        // This renderer's own copy of its first material, made on first use.
        public Material material
        {
            get { return materials[0]; }
            set
            {
                sharedMaterial = value;
                instances = (Material[])m_Materials.Clone();
            }
        }

        // This renderer's own copies of its materials, made on first use.
        public Material[] materials
        {
            get
            {
                Material first = sharedMaterial;
                if (instances == null || instances.Length != m_Materials.Length)
                {
                    instances = new Material[m_Materials.Length];
                    for (int i = 0; i < m_Materials.Length; i++)
                    {
                        Material shared = i == 0 ? first : m_Materials[i];
                        if (shared != null)
                        {
                            instances[i] = new Material(shared);
                            instances[i].name = shared.name + " (Instance)";
                        }
                    }
                }
                return (Material[])instances.Clone();
            }
            set
            {
                m_Materials = value == null ? new Material[0] : (Material[])value.Clone();
                instances = (Material[])m_Materials.Clone();
            }
        }

        // World-space box around what is drawn: a unit cube at the object unless a mesh is known.
        public Bounds bounds
        {
            get { return WorldBounds(transform.localToWorldMatrix, LocalBounds); }
        }

        internal virtual Bounds LocalBounds
        {
            get { return new Bounds(Vector3.zero, Vector3.one); }
        }

        // The axis-aligned box around a local box's eight corners taken through a matrix.
        internal static Bounds WorldBounds(Matrix4x4 m, Bounds local)
        {
            Vector3 lo = local.min;
            Vector3 hi = local.max;
            Bounds b = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z);
                b.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private Transform[] m_Bones = new Transform[0];

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }

        public Transform[] bones
        {
            get { return (Transform[])m_Bones.Clone(); }
            set { m_Bones = value == null ? new Transform[0] : (Transform[])value.Clone(); }
        }

        internal override Bounds LocalBounds
        {
            get { return m_Mesh != null ? m_Mesh.LocalBounds : base.LocalBounds; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private bool m_FlipX;

        public bool flipX
        {
            get { return m_FlipX; }
            set { m_FlipX = value; }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    // A light; there is nothing to light, so it only has its place in the scene.
    public sealed class Light : Behaviour
    {
    }
}
