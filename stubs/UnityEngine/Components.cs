// Stand-in for Unity's built-in components and assets: camera, textures, materials and shaders
// (no pixels are drawn, but the state that scripts read behaves), audio (a source plays for its
// clip's length), the animator (records its triggers), and plain 2D box colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear }
    public enum TextureFormat { RGBA32 = 4 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public sealed class Texture2D : Texture
    {
        Color[] pixels;
        byte[] raw;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        /// <summary>
        /// Unity's LoadRawTextureData throws when the data is too short for the texture's size and
        /// format. Here any array is accepted and copied, and it never becomes pixels.
        /// </summary>
        public void LoadRawTextureData(byte[] data) { raw = (byte[])data.Clone(); }
        public void Apply() { }
    }

    public sealed class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        /// <summary>
        /// GetTemporary always makes a new texture here and ReleaseTemporary does nothing, while
        /// Unity reuses released temporary textures from a pool.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) { }
    }

    public sealed class MovieTexture : Texture
    {
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // As in Unity, the rect must lie inside the texture.
            if (rect.x < 0 || rect.y < 0 || rect.width <= 0 || rect.height <= 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
                throw new ArgumentException(string.Format("Could not create sprite ({0}, {1}, {2}, {3}) from a {4}x{5} texture.", rect.x, rect.y, rect.width, rect.height, texture.width, texture.height));
            return new Sprite { texture = texture };
        }
    }

    /// <summary>Shaders exist only as the host's part registers them (Engine.AddShader).</summary>
    public sealed class Shader : Object
    {
        static Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
        public static Shader Find(string name) { Shader s; return shaders.TryGetValue(name, out s) ? s : null; }
        public static Shader Add(string name) { return shaders[name] = new Shader { name = name }; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Shader shader { get; private set; }
        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException("shader");
            this.shader = shader;
            name = shader.name;
        }
        public void SetTexture(string property, Texture texture) { properties[property] = texture; }
        public Texture GetTexture(string property) { object v; return properties.TryGetValue(property, out v) ? v as Texture : null; }
        public void SetFloat(string property, float value) { properties[property] = value; }
        public float GetFloat(string property) { object v; return properties.TryGetValue(property, out v) ? (float)v : 0f; }
    }

    public static class Graphics
    {
        /// <summary>The last blit of the frame, for the host to look at: source and material.</summary>
        public static Texture LastSource { get; private set; }
        public static Material LastMaterial { get; private set; }
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            LastSource = source;
            LastMaterial = mat;
        }
    }

    public static class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// These always give the whole screen. In Unity they give the size of the camera's viewport
        /// rect, which equals the screen only when that rect covers it.
        /// </summary>
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
    }

    public class Renderer : Behaviour
    {
        public Material material;
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera;
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }

    /// <summary>Plays silently for its clip's length in unscaled time, or until stopped.</summary>
    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        bool playing;
        float started;
        public void Play()
        {
            playing = true;
            started = Time.unscaledTime;
        }
        public void Stop() { playing = false; }
        public bool isPlaying
        {
            get { return playing && isActiveAndEnabled && clip != null && (loop || Time.unscaledTime - started < clip.length); }
        }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Records the triggers that are set, in order.</summary>
    public sealed class Animator : Behaviour
    {
        readonly List<string> triggers = new List<string>();
        public void SetTrigger(string name) { triggers.Add(name); }
        public IReadOnlyList<string> Triggers { get { return triggers; } }
    }

    [Serializable]
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
    }

    public static class Physics2D
    {
        static HashSet<int> ignored = new HashSet<int>();
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) ignored.Add(key); else ignored.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignored.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }
    }

    public class Collider2D : Behaviour
    {
        static int nextId;
        internal readonly int id = ++nextId;
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Vector2 Size { get { return Vector2.zero; } }

        /// <summary>
        /// Both boxes are treated as axis-aligned and any rotation is ignored, unlike Unity's
        /// BoxCollider2D, which turns with its transform.
        /// </summary>
        internal bool Overlaps(Collider2D other)
        {
            Vector2 a = (Vector2)transform.position + offset, b = (Vector2)other.transform.position + other.offset;
            Vector3 sa = transform.lossyScale, sb = other.transform.lossyScale;
            float w = (Math.Abs(Size.x * sa.x) + Math.Abs(other.Size.x * sb.x)) / 2f;
            float h = (Math.Abs(Size.y * sa.y) + Math.Abs(other.Size.y * sb.y)) / 2f;
            return Math.Abs(a.x - b.x) < w && Math.Abs(a.y - b.y) < h;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size { get { return size; } }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }
    }
}
