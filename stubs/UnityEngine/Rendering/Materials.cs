// Stand-in for UnityEngine (Unity is not rebuilt here): Renderer, Material and textures as plain data; nothing is drawn or uploaded.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;

        // The first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (sharedMaterial != null && sharedMaterial.owner != this) sharedMaterial = new Material(sharedMaterial) { owner = this };
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer { }

    // There is no global illumination to update.
    public static class DynamicGI
    {
        public static void SetEmissive(Renderer renderer, Color color) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties;
        readonly HashSet<string> keywords;
        public Shader shader;
        internal Renderer owner;

        public Material(Shader shader) { this.shader = shader; properties = new Dictionary<string, object>(); keywords = new HashSet<string>(); }
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name + " (Instance)";
            properties = new Dictionary<string, object>(source.properties);
            keywords = new HashSet<string>(source.keywords);
        }

        T Get<T>(string name) { object v; return properties.TryGetValue(name, out v) ? (T)v : default(T); }

        public Texture mainTexture { get { return Get<Texture>("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public void SetFloat(string name, float value) { properties[name] = value; }
        public void SetColor(string name, Color value) { properties[name] = value; }
        public Color GetColor(string name) { return Get<Color>(name); }
        public void SetTexture(string name, Texture value) { properties[name] = value; }
        public void SetVector(string name, Vector3 value) { properties[name] = value; }
        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
    }

    public enum TextureFormat { ARGB32 = 5 }
    public enum RenderTextureFormat { ARGBHalf = 2 }
    public enum FilterMode { Bilinear = 1 }
    public enum TextureWrapMode { Clamp = 1 }
    public enum CubemapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public class Texture : Object
    {
        public int width, height, anisoLevel = 1;
        public FilterMode filterMode = FilterMode.Bilinear;
        public TextureWrapMode wrapMode;
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public static readonly Texture2D blackTexture = new Texture2D(4, 4) { name = "BlackTexture" };
    }

    public class Cubemap : Texture
    {
        readonly Dictionary<(CubemapFace, int), Color[]> pixels = new Dictionary<(CubemapFace, int), Color[]>();

        /// <summary>
        /// format and mipmap are ignored and only the size is kept. In Unity they set the cubemap's
        /// pixel format and whether it has a mip chain.
        /// </summary>
        public Cubemap(int size, TextureFormat format, bool mipmap) { width = height = size; }
        public void SetPixels(Color[] colors, CubemapFace face, int miplevel) { pixels[(face, miplevel)] = (Color[])colors.Clone(); }
        public void Apply() { }
    }

    public class RenderTexture : Texture
    {
        public int depth, antiAliasing = 1;
        public RenderTextureFormat format;
        public Rendering.TextureDimension dimension = Rendering.TextureDimension.Tex2D;
        public bool autoGenerateMips = true, useMipMap;
        bool created;

        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
        public bool IsCreated() { return created; }
        public bool Create() { created = true; return true; }
        public void Release() { created = false; }
        public void DiscardContents() { }
    }

    // A movie only keeps whether it plays.
    public class MovieTexture : Texture
    {
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
    }

    public class Sprite : Object { }
    public class Font : Object { }
}
