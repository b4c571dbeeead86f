// Stand-in for UnityEngine (Unity is not rebuilt here): Camera, Light, RenderSettings, QualitySettings, Shader globals and Gizmos; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2 }
    public enum RenderingPath { UsePlayerSettings = -1, DeferredShading = 3 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f, farClipPlane = 1000, depth;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;
        public bool hdr;
        public RenderTexture targetTexture;
        float setAspect;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        int PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
        int PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

        // Width over height of the view unless a value was set.
        public float aspect
        {
            get { return setAspect > 0 ? setAspect : (float)PixelWidth / PixelHeight; }
            set { setAspect = value; }
        }

        float HalfHeight { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        // Perspective projection: pixels from the bottom left, z is the distance along the view axis.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = HalfHeight;
            return new Vector3((0.5f + 0.5f * p.x / (p.z * h * aspect)) * PixelWidth, (0.5f + 0.5f * p.y / (p.z * h)) * PixelHeight, p.z);
        }

        // A ray from the near plane through the given pixel.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float h = HalfHeight;
            Vector3 dir = transform.rotation * new Vector3((position.x / PixelWidth * 2 - 1) * h * aspect, (position.y / PixelHeight * 2 - 1) * h, 1);
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Soft = 2 }
    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1, bounceIntensity = 1, range = 10, spotAngle = 30;
        public LightShadows shadows;
        public Rendering.LightShadowResolution shadowResolution = Rendering.LightShadowResolution.FromQualitySettings;
        public Texture cookie;
    }

    public static class RenderSettings
    {
        public static Rendering.AmbientMode ambientMode = Rendering.AmbientMode.Skybox;
        public static Color ambientLight, ambientSkyColor, ambientEquatorColor, ambientGroundColor;
        public static Material skybox;
    }

    public static class QualitySettings
    {
        // The stand-in project defines four levels and starts on the highest.
        public static string[] names = { "Low", "Medium", "High", "Very High" };
        static int level = names.Length - 1;
        public static int masterTextureLimit, vSyncCount = 1, shadowCascades = 4;
        public static float lodBias = 1, shadowDistance = 150;
        public static ShadowResolution shadowResolution = ShadowResolution.High;

        public static int GetQualityLevel() { return level; }
        /// <summary>
        /// Only the index is stored. Unity also switches lodBias, shadowDistance and the other
        /// quality values to that level's settings, which this stub leaves unchanged.
        /// </summary>
        public static void SetQualityLevel(int index) { level = index; }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, object> globals = new Dictionary<string, object>();
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        // Every shader name is known; one Shader is kept per name.
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find. Here any name, even a misspelt
            // one, yields a Shader, and that Shader is reused for that name afterwards.
            Shader s;
            if (!shaders.TryGetValue(name, out s)) shaders[name] = s = new Shader { name = name };
            return s;
        }

        public static void SetGlobalColor(string name, Color value) { globals[name] = value; }
        public static void SetGlobalFloat(string name, float value) { globals[name] = value; }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum LightShadowResolution { FromQualitySettings = -1 }
    public enum AmbientMode { Skybox, Trilight }
    public enum TextureDimension { Tex2D = 2 }
}
