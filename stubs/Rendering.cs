// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering, UnityEngine.Rendering.Universal):
// materials, renderers, textures, cameras, the cursor and the post-processing volume. Nothing is drawn
// (a renderer is not rebuilt): materials keep their properties and keywords, cameras do the maths of
// rays and viewports, ReadPixels gives a blank image and EncodeToJPG writes a real JPEG.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        /// <summary>
        /// A name that was never found before gives a new shader here, unlike Unity, which returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                shaders[name] = shader;
            }
            return shader;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id))
            {
                id = ids.Count + 1;
                ids[name] = id;
            }
            return id;
        }
    }

    /// <summary>
    /// Properties and keywords, kept as set.
    /// </summary>
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (KeyValuePair<string, object> p in source.properties)
            {
                properties[p.Key] = p.Value;
            }
            keywords.UnionWith(source.keywords);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        public Texture mainTexture
        {
            get => properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null;
            set => properties["_MainTex"] = value;
        }

        public string[] shaderKeywords => keywords.OrderBy(k => k).ToArray();

        /// <summary>
        /// True only for properties set on this material or copied into it, unlike Unity, where the
        /// answer depends on the properties the shader declares.
        /// </summary>
        public bool HasProperty(string name) => properties.ContainsKey(name);

        public void SetColor(string name, Color value) => properties[name] = value;
        public Color GetColor(string name) => properties.TryGetValue(name, out object v) && v is Color c ? c : Color.white;
        public void SetVector(string name, Vector4 value) => properties[name] = value;
        public Vector4 GetVector(string name) => properties.TryGetValue(name, out object v) && v is Vector4 c ? c : default;
        public void SetFloat(string name, float value) => properties[name] = value;
        public float GetFloat(string name) => properties.TryGetValue(name, out object v) && v is float f ? f : 0f;

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public float GetFloat(string name) => floats.TryGetValue(Shader.PropertyToID(name), out float f) ? f : 0f;

        public bool isEmpty => floats.Count == 0;
    }

    public class Renderer : Component
    {
        [SerializeField] Material[] shared = new Material[0];
        [SerializeField] bool isEnabled = true;
        Material[] instances;
        readonly MaterialPropertyBlock block = new MaterialPropertyBlock();

        public bool enabled
        {
            get => isEnabled;
            set => isEnabled = value;
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set => sharedMaterials = new[] { value };
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set
            {
                shared = (Material[])value.Clone();
                instances = null;
            }
        }

        /// <summary>
        /// The renderer's own copies of its materials, made on first use.
        /// </summary>
        public Material[] materials
        {
            get
            {
                if (instances == null)
                {
                    instances = shared.Select(m => m == null ? null : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    shared = (Material[])instances.Clone();
                }
                return (Material[])instances.Clone();
            }
        }

        public Material material
        {
            get => materials.FirstOrDefault();
            set => sharedMaterial = value;
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.floats.Clear();
            foreach (KeyValuePair<int, float> p in block.floats)
            {
                properties.floats[p.Key] = p.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            block.floats.Clear();
            foreach (KeyValuePair<int, float> p in properties.floats)
            {
                block.floats[p.Key] = p.Value;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
    }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// Nothing is rendered, so the pixels read are black.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
        }

        public void Apply()
        {
        }

        public byte[] EncodeToJPG()
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(System.Drawing.Color.Black);
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }
    }

    public class RenderTexture : Texture
    {
        /// <summary>
        /// The depth argument is ignored in this stub, unlike Unity, where it sets the depth
        /// buffer's bits.
        /// </summary>
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture.name };
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1920 by 1080 in this stub, unlike Unity, which reports the real
        /// size of the window or display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public RenderTexture targetTexture;

        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Draws nothing: a renderer is not rebuilt.
        /// </summary>
        public void Render()
        {
        }

        float TanHalf => (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        /// <summary>
        /// The point of the view plane at the given viewport position, in camera space.
        /// </summary>
        Vector3 ViewPlane(Vector3 v, float depth)
        {
            float nx = v.x * 2 - 1, ny = v.y * 2 - 1;
            return orthographic
                ? new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, depth)
                : new Vector3(nx * TanHalf * aspect * depth, ny * TanHalf * depth, depth);
        }

        public Ray ViewportPointToRay(Vector3 position)
        {
            Transform t = transform;
            if (orthographic)
            {
                return new Ray(t.position + t.rotation * ViewPlane(position, 0), t.forward);
            }
            return new Ray(t.position, t.rotation * ViewPlane(position, 1));
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0));

        public Vector3 ViewportToWorldPoint(Vector3 position) => transform.position + transform.rotation * ViewPlane(position, position.z);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            if (orthographic)
            {
                return new Vector3((local.x / (orthographicSize * aspect) + 1) / 2, (local.y / orthographicSize + 1) / 2, local.z);
            }
            float d = Math.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            return new Vector3((local.x / (d * TanHalf * aspect) + 1) / 2, (local.y / (d * TanHalf) + 1) / 2, local.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }

    public enum CursorMode
    {
        Auto,
        ForceSoftware
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        /// <summary>
        /// What SetCursor last set (null: the system cursor), for the host to show.
        /// </summary>
        public static Texture2D texture { get; private set; }

        /// <summary>
        /// Only the texture is kept: the hotspot and cursor mode are ignored in this stub, unlike
        /// Unity, which uses them to place and draw the cursor.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Empty in this stub, unlike Unity, which draws the sphere in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public T value { get; set; }
        public bool overrideState { get; set; }

        public VolumeParameter(T value)
        {
            this.value = value;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }

    public class BoolParameter : VolumeParameter<bool>
    {
        public BoolParameter(bool value) : base(value)
        {
        }
    }

    public class ColorParameter : VolumeParameter<Color>
    {
        public ColorParameter(Color value) : base(value)
        {
        }
    }

    public class ClampedFloatParameter : VolumeParameter<float>
    {
        readonly float min;
        readonly float max;

        public ClampedFloatParameter(float value, float min, float max) : base(value)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// This hides the base property rather than overriding it, so a value set through a
        /// VolumeParameter&lt;float&gt; reference is not clamped, unlike Unity, whose clamped
        /// parameter overrides value and clamps on every write.
        /// </summary>
        public new float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, min, max);
        }

        public new void Override(float x)
        {
            overrideState = true;
            value = x;
        }

        public void Interp(float from, float to, float t)
        {
            value = from + (to - from) * t;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
    }

    public sealed class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components { get; } = new List<VolumeComponent>();

        /// <summary>
        /// The overrides argument is ignored in this stub, unlike Unity, which sets every
        /// parameter's overrideState to it.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent
        {
            if (components.Any(c => c is T))
            {
                throw new InvalidOperationException("Component already exists in the volume");
            }
            T component = CreateInstance<T>();
            components.Add(component);
            return component;
        }
    }

    public class Volume : MonoBehaviour
    {
        VolumeProfile instance;

        public VolumeProfile profile
        {
            get => instance != null ? instance : instance = ScriptableObject.CreateInstance<VolumeProfile>();
            set => instance = value;
        }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public sealed class ColorAdjustments : VolumeComponent
    {
        public ColorParameter colorFilter = new ColorParameter(Color.white);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }

    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
        public BoolParameter rounded = new BoolParameter(false);
    }
}
