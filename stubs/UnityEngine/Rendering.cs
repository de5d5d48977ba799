// Part of the engine stand-in (stubs/UnityEngine): textures, shaders, materials, meshes and sprites as value holders; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
    public enum ColorSpace { Uninitialized = -1, Gamma = 0, Linear = 1 }

    public class Texture : Object
    {
        protected int _width, _height;
        public virtual int width { get => _width; set => _width = value; }
        public virtual int height { get => _height; set => _height = value; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;
        internal Texture2D() : this(1, 1) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
        {
            _width = width; _height = height; this.format = format;
            _pixels = new Color[width * height];
            for (int i = 0; i < _pixels.Length; i++) _pixels[i] = Color.white;
        }
        public TextureFormat format { get; private set; }
        /// <summary>
        /// Coordinates outside the texture are ignored here, whereas Unity clamps or repeats them
        /// according to the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = color; }
        public void SetPixels(Color[] colors) { Array.Copy(colors, _pixels, Math.Min(colors.Length, _pixels.Length)); }
        /// <summary>
        /// Both Apply overloads do nothing, because the pixels only live in the array. In Unity,
        /// Apply uploads the changed pixels to the GPU and until then they are not seen by
        /// rendering.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        /// <summary>Nothing is rendered, so the pixels read from the active render target are clear.</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++) SetPixel(destX + x, destY + y, Color.clear);
        }
    }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> _pool = new List<RenderTexture>();
        bool _created;
        internal RenderTexture() : this(1, 1, 0) { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { _width = width; _height = height; this.depth = depth; this.format = format; }
        public static RenderTexture active { get; set; }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool autoGenerateMips { get; set; } = true;
        public bool Create() { _created = true; return true; }
        public bool IsCreated() => _created;
        public void Release() { _created = false; }
        public void DiscardContents() { }
        public void MarkRestoreExpected() { }

        /// <summary>Reuses a released temporary texture of the same size and format, else makes one.</summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer = 0, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            var rt = _pool.Find(t => t._width == width && t._height == height && t.depth == depthBuffer && t.format == format);
            if (rt != null) { _pool.Remove(rt); return rt; }
            rt = new RenderTexture(width, height, depthBuffer, format) { name = "TempBuffer" };
            rt.Create();
            return rt;
        }
        /// <summary>
        /// Released textures stay in the pool for the rest of the run. Unity instead destroys
        /// temporary textures that have not been reused for a few frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { if (temp != null && !_pool.Contains(temp)) _pool.Add(temp); }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        static readonly Dictionary<int, object> _globals = new Dictionary<int, object>();
        static readonly HashSet<string> _keywords = new HashSet<string>();
        static readonly Dictionary<string, Shader> _found = new Dictionary<string, Shader>();

        internal Shader() { }
        /// <summary>
        /// An unknown name still gives a new Shader, cached under that name. Unity's Shader.Find
        /// returns null when no shader of that name exists, so code that checks for null never
        /// takes that path here.
        /// </summary>
        public static Shader Find(string name) { if (!_found.TryGetValue(name, out var s) || s == null) _found[name] = s = new Shader { name = name }; return s; }
        public static int PropertyToID(string name) { lock (_ids) { if (!_ids.TryGetValue(name, out var id)) _ids[name] = id = _ids.Count + 1; return id; } }
        public static void SetGlobalFloat(string name, float value) => _globals[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int id, float value) => _globals[id] = value;
        public static void SetGlobalVector(string name, Vector4 value) => _globals[PropertyToID(name)] = value;
        public static void SetGlobalVector(int id, Vector4 value) => _globals[id] = value;
        public static void SetGlobalTexture(string name, Texture value) => _globals[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int id, Texture value) => _globals[id] = value;
        public static void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public static void DisableKeyword(string keyword) => _keywords.Remove(keyword);
    }

    public class Material : Object
    {
        Dictionary<int, object> _values = new Dictionary<int, object>();
        HashSet<string> _keywords = new HashSet<string>();
        int _owner;
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            foreach (var kv in source._values) _values[kv.Key] = kv.Value;
            _keywords.UnionWith(source._keywords);
        }
        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>Instantiate copies fields by reference; a copy takes its own tables on its first change.</summary>
        Dictionary<int, object> values { get { if (_owner != GetInstanceID()) { _owner = GetInstanceID(); _values = new Dictionary<int, object>(_values); _keywords = new HashSet<string>(_keywords); } return _values; } }
        HashSet<string> keywords { get { var _ = values; return _keywords; } }
        T get<T>(int id, T fallback) => _values.TryGetValue(id, out var v) && v is T t ? t : fallback;
        public bool HasProperty(string name) => _values.ContainsKey(Shader.PropertyToID(name));
        public bool HasProperty(int id) => _values.ContainsKey(id);
        public void SetFloat(string name, float value) => values[Shader.PropertyToID(name)] = value;
        public void SetFloat(int id, float value) => values[id] = value;
        public float GetFloat(string name) => get(Shader.PropertyToID(name), 0f);
        public float GetFloat(int id) => get(id, 0f);
        public void SetColor(string name, Color value) => values[Shader.PropertyToID(name)] = value;
        public void SetColor(int id, Color value) => values[id] = value;
        public Color GetColor(string name) => get(Shader.PropertyToID(name), Color.white);
        public Color GetColor(int id) => get(id, Color.white);
        public void SetVector(string name, Vector4 value) => values[Shader.PropertyToID(name)] = value;
        public void SetVector(int id, Vector4 value) => values[id] = value;
        public Vector4 GetVector(string name) => get(Shader.PropertyToID(name), Vector4.zero);
        public Vector4 GetVector(int id) => get(id, Vector4.zero);
        public void SetTexture(string name, Texture value) => values[Shader.PropertyToID(name)] = value;
        public void SetTexture(int id, Texture value) => values[id] = value;
        public Texture GetTexture(string name) => get<Texture>(Shader.PropertyToID(name), null);
        public Texture GetTexture(int id) => get<Texture>(id, null);
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
        public bool SetPass(int pass) => pass >= 0;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int[] triangles { get; set; } = new int[0];
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
    }

    public class Sprite : Object
    {
        internal Sprite() { }
        public Rect rect { get; private set; }
        public Texture2D texture { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;
        public Rect textureRect => rect;
        public Vector4 border { get; private set; }
        public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        /// <summary>pivot is given relative to the rect (0..1) and kept in pixels, as Unity does.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture?.name };
    }

    public static class Graphics
    {
        /// <summary>
        /// Blit copies nothing here, so dest keeps whatever it held before, whereas Unity draws
        /// source into dest, through the material when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
        public static void SetRenderTarget(RenderTexture rt) { RenderTexture.active = rt; }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public static class QualitySettings
    {
        /// <summary>
        /// The colour space is always Gamma, whereas Unity reports the project's configured colour
        /// space.
        /// </summary>
        public static ColorSpace activeColorSpace => ColorSpace.Gamma;
    }

    public static class RenderSettings
    {
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = new Color(0.5f, 0.5f, 0.5f, 1f);
        public static float fogDensity { get; set; } = 0.01f;
    }

    public sealed class LightProbes : Object { }

    public static class LightmapSettings
    {
        public static LightProbes lightProbes { get; set; }
    }
}
