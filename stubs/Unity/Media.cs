// Stand-in for the Unity engine's rendering, sound and file loading, kept as state only: nothing is drawn
// or heard. WWW reads file:/// paths; a texture takes its size from the PNG header and a clip its length
// from the WAV header.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureFormat { ARGB32, RGBA32 }
    public enum AudioType { UNKNOWN, OGGVORBIS, WAV, XM, IT, MOD, MPEG }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Component
    {
        [NonSerialized] private Material instance;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID => 0;
        /// <summary>Each renderer gets its own material on first use, as in Unity.</summary>
        public Material material { get => instance ??= new Material(); set => instance = value; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class TrailRenderer : Renderer { }

    public class Texture2D : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
        public FilterMode filterMode { get; set; }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture.name };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool spatialize { get; set; }
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main => Engine.Objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        // Orthographic: the ray starts at the point under the screen position and looks down the z axis.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var unitsPerPixel = orthographicSize * 2f / Screen.height;
            var offset = new Vector3((position.x - Screen.width / 2f) * unitsPerPixel, (position.y - Screen.height / 2f) * unitsPerPixel, 0f);
            return new Ray(transform.position + transform.rotation * offset, transform.rotation * Vector3.forward);
        }
    }

    /// <summary>Reads a file:/// address at once; error is set when the file is missing.</summary>
    public class WWW : IDisposable
    {
        private readonly string path;
        private readonly byte[] data = new byte[0];

        public bool isDone => true;
        public string error { get; }

        public WWW(string url)
        {
            path = url.StartsWith("file:///") ? url.Substring("file:///".Length) : url;
            if (File.Exists(path)) data = File.ReadAllBytes(path);
            else error = "Couldn't open file " + path;
        }

        public byte[] bytes => data;

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.name = Path.GetFileNameWithoutExtension(path);
            // A PNG's IHDR chunk holds the width and height, big-endian, at bytes 16 and 20.
            if (data.Length < 24) return;
            texture.width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            texture.height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType = AudioType.UNKNOWN)
        {
            var clip = new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
            // A WAV's length is its data chunk's size over the byte rate of its fmt chunk.
            int byteRate = 0, i = 12;
            while (i + 8 <= data.Length)
            {
                var id = System.Text.Encoding.ASCII.GetString(data, i, 4);
                var size = BitConverter.ToInt32(data, i + 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(data, i + 16);
                if (id == "data" && byteRate > 0) clip.length = (float)size / byteRate;
                i += 8 + size + (size & 1);
            }
            return clip;
        }

        public void Dispose() { }
    }
}
