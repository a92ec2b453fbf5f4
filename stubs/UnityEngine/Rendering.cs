// Stand-in for the Unity engine (UnityEngine): renderers, materials, shaders, meshes, textures, lights; they hold values, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        public bool enabled = true;
        [SerializeField] Material[] _materials = { };
        HashSet<Material> _own;

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set { _materials = _materials.Length > 0 ? (Material[])_materials.Clone() : new Material[1]; _materials[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])_materials.Clone(); set => _materials = (Material[])value.Clone(); }
        public Material material { get => Own(0); set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < _materials.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        // The first use through `material(s)` gives this renderer its own copy.
        Material Own(int i)
        {
            var m = i < _materials.Length ? _materials[i] : null;
            if (m == null || (_own ??= new HashSet<Material>()).Contains(m)) return m;
            m = new Material(m) { name = m.name + " (Instance)" };
            _own.Add(m);
            _materials = (Material[])_materials.Clone();
            return _materials[i] = m;
        }
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { public void Clear() { } }
    public class SpriteRenderer : Renderer { public Sprite sprite; }

    public partial class Material : Object
    {
        Dictionary<string, object> _values = new Dictionary<string, object>();
        HashSet<string> _keywords = new HashSet<string>();
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            renderQueue = source.renderQueue;
            name = source.name;
            _values = new Dictionary<string, object>(source._values);
            _keywords = new HashSet<string>(source._keywords);
        }

        T Get<T>(string n) => _values.TryGetValue(n, out var v) && v is T t ? t : default;
        public void SetFloat(string name, float value) => _values[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetColor(string name, Color value) => _values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetVector(string name, Vector4 value) => _values[name] = value;
        public void SetTextureOffset(string name, Vector2 value) => _values[name + "_Offset"] = value;
        public Vector2 GetTextureOffset(string name) => Get<Vector2>(name + "_Offset");
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }
        public void EnableKeyword(string keyword) => _keywords.Add(keyword);
        public void DisableKeyword(string keyword) => _keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => _keywords.Contains(keyword);
    }

    public sealed class Shader : Object
    {
        internal static readonly Dictionary<string, float> s_floats = new Dictionary<string, float>();
        public static Shader Find(string name) => new Shader { name = name };
        public static void SetGlobalFloat(string name, float value) => s_floats[name] = value;
        public static float GetGlobalFloat(string name) => s_floats.TryGetValue(name, out var v) ? v : 0f;
    }

    public sealed partial class Mesh : Object
    {
        Vector3[] _vertices = { };
        Vector2[] _uv = { };
        int[] _triangles = { };

        static T[] Copy<T>(T[] a) => (T[])a.Clone();
        public Vector3[] vertices { get => Copy(_vertices); set => _vertices = Copy(value); }
        public Vector2[] uv { get => Copy(_uv); set => _uv = Copy(value); }
        public int[] triangles { get => Copy(_triangles); set { _triangles = Copy(value); RecalculateBounds(); } }
        public Bounds bounds { get; set; }

        public void SetVertices(List<Vector3> inVertices) => _vertices = inVertices.ToArray();
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) _uv = uvs.ToArray(); }
        public void SetTriangles(List<int> triangles, int submesh) => this.triangles = triangles.ToArray();

        public void RecalculateBounds()
        {
            var b = new Bounds(_vertices.Length > 0 ? _vertices[0] : Vector3.zero, Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        // Normals are not kept: nothing renders or reads them.
        public void RecalculateNormals() { }

        internal Mesh Duplicate() => new Mesh { name = name, _vertices = _vertices, _uv = _uv, _triangles = _triangles, bounds = bounds };
    }

    public partial class MeshFilter : Component
    {
        [SerializeField] Mesh _mesh;
        bool _owned;
        public Mesh sharedMesh { get => _mesh; set { _mesh = value; _owned = false; } }
        public Mesh mesh
        {
            get
            {
                if (!_owned) { _mesh = _mesh == null ? new Mesh() : _mesh.Duplicate(); _owned = true; }
                return _mesh;
            }
            set => sharedMesh = value;
        }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public partial class Texture2D : Texture
    {
        Color[] _pixels;
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = width;
            base.height = height;
            _pixels = new Color[width * height];
        }

        public Color[] GetPixels() => (Color[])_pixels.Clone();
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) _pixels[y * width + x] = color; }
        public void Apply() { }

        // Reads the screen (the camera image the host set) into this texture, rows from the bottom.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            int sx = (int)source.x, sy = (int)source.y;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    SetPixel(destX + x, destY + y, StandIn.Engine.ScreenPixel(sx + x, sy + y));
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object { }
    public class Font : Object { }

    public partial class Light : Behaviour
    {
        public float intensity = 1f, colorTemperature = 6570f;
    }

    public class ReflectionProbe : Behaviour { public float intensity = 1f; }
    public class LensFlare : Behaviour { public float brightness = 1f; }

    public static class RenderSettings
    {
        public static float ambientIntensity = 1f;
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat = null) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawRay(Vector3 from, Vector3 direction) { }
    }
}
