// Stand-in for the Unity engine (headless): cameras, lights, renderers, materials, textures, text meshes and render settings (state only)
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    public enum TextAlignment { Left, Center, Right }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60, nearClipPlane = 0.3f;
        public int cullingMask = -1;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        public static Camera main => Headless.Live<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");

        // Perspective projection over the whole screen; z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float w = Math.Max(1, Screen.width), h = Math.Max(1, Screen.height), halfH = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * p.z, halfW = halfH * w / h;
            return transform.position + transform.TransformDirection(new Vector3((2 * p.x / w - 1) * halfW, (2 * p.y / h - 1) * halfH, p.z));
        }

        // From the near plane through the screen point.
        public Ray ScreenPointToRay(Vector3 p)
        {
            var o = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
            return new Ray(o, o - transform.position);
        }
    }

    public class Light : Behaviour
    {
        public Color color = new Color(1, 1, 1, 1);
        public float intensity = 1, spotAngle = 30;
    }

    public class ReflectionProbe : Behaviour
    {
        public Vector3 size = new Vector3(10, 10, 10);
    }

    public class Shader : Object
    {
        /// <summary>
        /// Always returns a new Shader with the asked name and never null. Unity returns null for a
        /// shader it cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = new Color(1, 1, 1, 1);
        public Texture mainTexture;
        internal Renderer owner; // the renderer this instance was made for

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Renderer : Component
    {
        Material[] mats = new Material[0];

        public Material sharedMaterial { get => mats.Length > 0 ? mats[0] : null; set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
        public Material[] sharedMaterials { get => (Material[])mats.Clone(); set => mats = value == null ? new Material[0] : (Material[])value.Clone(); }

        // Reading material(s) gives this renderer its own copies, once, named "<name> (Instance)".
        Material Own(int i)
        {
            var m = mats[i];
            if (m != null && m.owner != this) mats[i] = m = new Material(m) { name = m.name + " (Instance)", owner = this };
            return m;
        }
        public Material material { get => mats.Length > 0 ? Own(0) : null; set => sharedMaterial = value; }
        public Material[] materials
        {
            get { for (int i = 0; i < mats.Length; i++) Own(i); return (Material[])mats.Clone(); }
            set => sharedMaterials = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text = "";
        public TextAlignment alignment = TextAlignment.Left;
        public FontStyle fontStyle = FontStyle.Normal;
    }

    public class ParticleSystem : Component
    {
        public int particleCount { get; private set; }
        /// <summary>
        /// The count only ever grows: particles have no lifetime here, and there is no cap. Unity
        /// counts live particles, which die off and are limited by maxParticles.
        /// </summary>
        public void Emit(int count) { particleCount += count; }
    }

    // The lighting settings of the loaded scene: each scene load starts from the defaults.
    public static class RenderSettings
    {
        public static Material skybox;
        public static Rendering.AmbientMode ambientMode;
        public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
        public static Rendering.DefaultReflectionMode defaultReflectionMode;
        public static Texture customReflection;

        internal static void Reset()
        {
            skybox = null; customReflection = null;
            ambientMode = Rendering.AmbientMode.Skybox; defaultReflectionMode = Rendering.DefaultReflectionMode.Skybox;
            ambientSkyColor = ambientEquatorColor = ambientGroundColor = default;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
    public enum DefaultReflectionMode { Skybox = 0, Custom = 1 }
}
