// Stand-in for the Unity engine API (only what the game calls); draws and sounds nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Bilinear = 1
    }

    public enum MeshTopology
    {
        Triangles = 0
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2
    }

    public class Camera : Behaviour
    {
        internal float fieldOfView = 60f;

        public static Camera main { get { return Engine.MainCamera(); } }

        public bool orthographic { get; set; }
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public int cullingMask { get; set; } = -1;
        public int pixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        public int pixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // A ray from the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 position)
        {
            Transform t = transform;
            float w = Math.Max(1, pixelWidth), h = Math.Max(1, pixelHeight);
            float nx = position.x / w * 2f - 1f, ny = position.y / h * 2f - 1f;
            float aspect = w / h;
            Quaternion rot = t.rotation;
            Vector3 forward = rot * Vector3.forward, right = rot * Vector3.right, up = rot * Vector3.up;
            if (orthographic)
            {
                Vector3 origin = t.position + right * (nx * orthographicSize * aspect) + up * (ny * orthographicSize) + forward * nearClipPlane;
                return new Ray(origin, forward);
            }
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = (forward + right * (nx * tan * aspect) + up * (ny * tan)).normalized;
            return new Ray(t.position + dir * (nearClipPlane / Vector3.Dot(dir, forward)), dir);
        }

        /// <summary>
        /// An empty body: Unity renders the camera's view into its target when this is called; here
        /// nothing is drawn.
        /// </summary>
        public void Render() { }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> Shaders = new Dictionary<string, Shader>();

        private Shader(string name) { this.name = name; }

        /// <summary>
        /// Any name gives a shader, made and cached on first request, unlike Unity, which gives
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            lock (Shaders)
            {
                if (!Shaders.TryGetValue(name, out Shader s)) Shaders[name] = s = new Shader(name);
                return s;
            }
        }
    }

    // A property bag: what is set is read back; nothing is drawn with it.
    public class Material : Object
    {
        private readonly Shader _shader;
        private Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private Dictionary<string, float> _floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        private Dictionary<string, Vector2> _offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> _scales = new Dictionary<string, Vector2>();
        private int _renderQueue = -1;

        public Material(Material source)
        {
            _shader = source._shader;
            name = source.name;
            _renderQueue = source._renderQueue;
            CopyProperties(source, this);
        }

        public Material(Shader shader)
        {
            _shader = shader;
            name = "";
        }

        private static void CopyProperties(Material from, Material to)
        {
            to._colors = new Dictionary<string, Color>(from._colors);
            to._floats = new Dictionary<string, float>(from._floats);
            to._textures = new Dictionary<string, Texture>(from._textures);
            to._vectors = new Dictionary<string, Vector4>(from._vectors);
            to._offsets = new Dictionary<string, Vector2>(from._offsets);
            to._scales = new Dictionary<string, Vector2>(from._scales);
        }

        internal override Object ShallowCopy()
        {
            Material copy = (Material)base.ShallowCopy();
            CopyProperties(this, copy);
            return copy;
        }

        public Shader shader { get { return _shader; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        /// <summary>
        /// An unset queue reads as 2000 here, whatever the shader; Unity gives the shader's own
        /// render queue.
        /// </summary>
        public int renderQueue { get { return _renderQueue < 0 ? 2000 : _renderQueue; } set { _renderQueue = value; } }

        public Color GetColor(string propertyName) { return _colors.TryGetValue(propertyName, out Color c) ? c : default(Color); }
        public void SetColor(string propertyName, Color color) { _colors[propertyName] = color; }
        public float GetFloat(string propertyName) { return _floats.TryGetValue(propertyName, out float f) ? f : 0f; }
        public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
        public Texture GetTexture(string propertyName) { return _textures.TryGetValue(propertyName, out Texture t) ? t : null; }
        public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
        public void SetVector(string propertyName, Vector4 vector) { _vectors[propertyName] = vector; }
        public void SetTextureOffset(string propertyName, Vector2 offset) { _offsets[propertyName] = offset; }
        public void SetTextureScale(string propertyName, Vector2 scale) { _scales[propertyName] = scale; }
    }

    public sealed class MaterialPropertyBlock
    {
    }

    public class Renderer : Component
    {
        private Material _shared;
        private bool _instanced;

        // The renderer's own copy of its material, made on first use.
        public Material material
        {
            get
            {
                if (!_instanced && _shared != null)
                {
                    _shared = new Material(_shared) { name = _shared.name + " (Instance)" };
                    _instanced = true;
                }
                return _shared;
            }
            set { _shared = value; _instanced = true; }
        }

        public Material sharedMaterial
        {
            get { return _shared; }
            set { _shared = value; _instanced = false; }
        }
    }

    public class LineRenderer : Renderer
    {
        internal float startWidth = 1f, endWidth = 1f;
        internal Color startColor = Color.white, endColor = Color.white;
        internal Vector3[] positions = new Vector3[0];

        internal override Object ShallowCopy()
        {
            LineRenderer copy = (LineRenderer)base.ShallowCopy();
            copy.positions = (Vector3[])positions.Clone();
            return copy;
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) { Array.Resize(ref positions, Math.Max(0, count)); }
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool enableEmission { get; set; } = true;
        public float emissionRate { get; set; } = 10f;
        public Color startColor { get; set; } = Color.white;
    }

    public class Projector : Behaviour
    {
        public Material material { get; set; }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    // Keeps the arrays it is given; the getters hand out copies as the engine does.
    public sealed class Mesh : Object
    {
        private Vector3[] _vertices = new Vector3[0];
        private Vector3[] _normals = new Vector3[0];
        private Vector4[] _tangents = new Vector4[0];
        private Vector2[] _uv = new Vector2[0];
        private Vector2[] _uv1 = new Vector2[0];
        private Color[] _colors = new Color[0];
        private List<int[]> _indices = new List<int[]> { new int[0] };
        private List<MeshTopology> _topologies = new List<MeshTopology> { MeshTopology.Triangles };
        internal Vector3 boundsMin, boundsMax;

        public Mesh() { name = ""; }

        internal override Object ShallowCopy()
        {
            Mesh copy = (Mesh)base.ShallowCopy();
            copy._indices = new List<int[]>(_indices);
            copy._topologies = new List<MeshTopology>(_topologies);
            return copy;
        }

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = Copy(value); } }
        public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = Copy(value); } }
        public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = Copy(value); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = Copy(value); } }
        public Vector2[] uv1 { get { return (Vector2[])_uv1.Clone(); } set { _uv1 = Copy(value); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = Copy(value); } }

        public Color32[] colors32
        {
            get { return Array.ConvertAll(_colors, c => (Color32)c); }
            set { _colors = value == null ? new Color[0] : Array.ConvertAll(value, c => c.ToColor()); }
        }

        public int[] triangles
        {
            get { return (int[])_indices[0].Clone(); }
            set
            {
                _indices.Clear();
                _indices.Add(Copy(value));
                _topologies.Clear();
                _topologies.Add(MeshTopology.Triangles);
            }
        }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh)
        {
            while (_indices.Count <= submesh) { _indices.Add(new int[0]); _topologies.Add(MeshTopology.Triangles); }
            _indices[submesh] = Copy(indices);
            _topologies[submesh] = topology;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0) { boundsMin = boundsMax = Vector3.zero; return; }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (Vector3 v in _vertices)
            {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
            }
            boundsMin = min;
            boundsMax = max;
        }

        private static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
    }

    public class Texture : Object
    {
        internal int widthValue, heightValue;

        internal Texture() { }

        public int width { get { return widthValue; } }
        public int height { get { return heightValue; } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
            name = "";
        }

        /// <summary>
        /// Allocates nothing and always gives true; Unity creates the render texture's GPU
        /// resource.
        /// </summary>
        public bool Create() { return true; }

        public static RenderTexture active { get; set; }
    }

    // Holds its pixels (bottom row first, 8 bits a channel).
    public sealed class Texture2D : Texture
    {
        private readonly TextureFormat _format;
        private Color32[] _pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            _format = format;
            name = "";
            Resize(width, height);
        }

        internal override Object ShallowCopy()
        {
            Texture2D copy = (Texture2D)base.ShallowCopy();
            copy._pixels = (Color32[])_pixels.Clone();
            return copy;
        }

        private void Resize(int width, int height)
        {
            widthValue = Math.Max(0, width);
            heightValue = Math.Max(0, height);
            _pixels = new Color32[widthValue * heightValue];
            Color32 blank = Fit(new Color32(0, 0, 0, 0));
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = blank;
        }

        private Color32 Fit(Color32 c)
        {
            if (_format == TextureFormat.RGB24) c.a = 255;
            else if (_format == TextureFormat.Alpha8) { c.r = 255; c.g = 255; c.b = 255; }
            return c;
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
            _pixels[y * widthValue + x] = Fit(color);
        }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Fit(colors[i]);
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length < _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Fit(colors[i]);
        }

        public Color[] GetPixels() { return Array.ConvertAll(_pixels, c => c.ToColor()); }
        public Color32[] GetPixels32() { return (Color32[])_pixels.Clone(); }

        /// <summary>
        /// An empty body: Unity uploads the changed pixels to the GPU here; this stub has no GPU
        /// copy, so pixel reads work without it.
        /// </summary>
        public void Apply() { }

        // Copies from the active render target, which holds nothing drawn: the area turns black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int w = (int)source.width, h = (int)source.height;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    SetPixel(destX + x, destY + y, Color.black);
        }

        // Shelf packing into the smallest power-of-two atlas; returns each texture's UV rect.
        public Rect[] PackTextures(Texture2D[] textures, int padding)
        {
            int n = textures.Length;
            if (n == 0) { Resize(0, 0); return new Rect[0]; }
            int[] order = new int[n];
            for (int i = 0; i < n; i++) order[i] = i;
            Array.Sort(order, (a, b) => textures[b].height != textures[a].height ? textures[b].height.CompareTo(textures[a].height) : a.CompareTo(b));
            int widest = 1;
            foreach (Texture2D t in textures) widest = Math.Max(widest, t.width);
            int bestW = 0, bestH = 0;
            int[] px = new int[n], py = new int[n];
            for (int w = NextPow2(widest); w <= 16384; w *= 2)
            {
                int[] ax = new int[n], ay = new int[n];
                int x = 0, y = 0, shelf = 0;
                foreach (int i in order)
                {
                    Texture2D t = textures[i];
                    if (x > 0 && x + t.width > w) { x = 0; y += shelf + padding; shelf = 0; }
                    ax[i] = x; ay[i] = y;
                    x += t.width + padding;
                    shelf = Math.Max(shelf, t.height);
                }
                int h = NextPow2(Math.Max(1, y + shelf));
                if (bestW == 0 || (long)w * h < (long)bestW * bestH || ((long)w * h == (long)bestW * bestH && Math.Max(w, h) < Math.Max(bestW, bestH)))
                {
                    bestW = w; bestH = h;
                    Array.Copy(ax, px, n); Array.Copy(ay, py, n);
                }
                if (w >= h) break;
            }
            Resize(bestW, bestH);
            Rect[] rects = new Rect[n];
            for (int i = 0; i < n; i++)
            {
                Texture2D t = textures[i];
                for (int y = 0; y < t.height; y++)
                    for (int x = 0; x < t.width; x++)
                        _pixels[(py[i] + y) * bestW + px[i] + x] = Fit(t._pixels[y * t.width + x]);
                rects[i] = new Rect(px[i] / (float)bestW, py[i] / (float)bestH, t.width / (float)bestW, t.height / (float)bestH);
            }
            return rects;
        }

        private static int NextPow2(int v)
        {
            int p = 1;
            while (p < v) p *= 2;
            return p;
        }

        // Reads a PNG; other data gives the engine's 8x8 red question mark and false.
        public bool LoadImage(byte[] data)
        {
            if (Png.TryDecode(data, out int w, out int h, out Color32[] pixels))
            {
                Resize(w, h);
                for (int i = 0; i < pixels.Length; i++) _pixels[i] = _format == TextureFormat.Alpha8 ? pixels[i] : Fit(pixels[i]);
                return true;
            }
            string[] mark = { "..####..", ".#....#.", "......#.", ".....#..", "....#...", "....#...", "........", "....#..." };
            Resize(8, 8);
            for (int row = 0; row < 8; row++)
                for (int x = 0; x < 8; x++)
                    _pixels[(7 - row) * 8 + x] = mark[row][x] == '#' ? new Color32(255, 255, 255, 255) : new Color32(255, 0, 0, 255);
            return false;
        }

        public byte[] EncodeToPNG() { return Png.Encode(widthValue, heightValue, _pixels, _format != TextureFormat.RGB24); }
    }

    public static class Graphics
    {
        /// <summary>
        /// Both overloads draw nothing, unlike Unity, which queues the mesh for rendering in the
        /// current frame.
        /// </summary>
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }

        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer, Camera camera, int submeshIndex,
            MaterialPropertyBlock properties, bool castShadows, bool receiveShadows) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        /// <summary>
        /// Draws nothing, unlike Unity, which shows the line in the scene view.
        /// </summary>
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public static class RenderSettings
    {
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public static class QualitySettings
    {
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; } = 1;
    }

    public struct Resolution
    {
        private int _width, _height, _refreshRate;

        internal Resolution(int width, int height, int refreshRate) { _width = width; _height = height; _refreshRate = refreshRate; }

        public int width { get { return _width; } }
        public int height { get { return _height; } }
        public int refreshRate { get { return _refreshRate; } }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;
        /// <summary>
        /// A fixed single 1024x768 mode at 60 Hz; Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions { get { return new[] { new Resolution(1024, 768, 60) }; } }
        public static Resolution currentResolution { get { return new Resolution(width, height, 60); } }

        /// <summary>
        /// The new size applies at once and fullscreen is ignored; Unity switches the mode and
        /// applies the size only when the current frame has finished.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
