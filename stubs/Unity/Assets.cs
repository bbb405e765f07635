// Stand-in for the Unity engine: assets (Sprite, Texture2D, Material, TextAsset, AudioClip), Resources and scene components without physics.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum TextureFormat { RGB24 = 3 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        /// <summary>
        /// Empty here, whereas Unity copies screen pixels into the texture.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name ?? "" };
        public static Sprite Blank(string name) => new Sprite { name = name, texture = new Texture2D(4, 4) { name = name }, rect = new Rect(0, 0, 4, 4) };
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here, unlike Unity, which gives null for an unknown shader name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) { this.shader = shader; name = shader?.name; }
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;
        public string text { get; }
    }

    public class AudioClip : Object { }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
        public static T Load<T>(string path) where T : Object
        {
            var dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir).OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path)) : null;
            if (file == null) return null;
            // Only TextAsset loads here, whereas Unity would load other asset types; those give
            // null here.
            if (typeof(T).IsAssignableFrom(typeof(TextAsset))) return (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            return null;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            var file = Path.Combine(Root, path + ".txt");
            if (typeof(T) != typeof(Sprite) || !File.Exists(file)) return new T[0];
            // Unlike Unity, sprites come from a text file of names, one blank 4-by-4 sprite per
            // non-empty line.
            return File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0).Select(l => (T)(Object)Sprite.Blank(l)).ToArray();
        }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public void Play() { }
        public void Stop() { }
        public void Emit(int count) { }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop, whereas Unity clears it when the clip ends.
        /// </summary>
        public void Play() { isPlaying = true; Debug.Log("[device] audio " + name + " playing"); }
        public void Stop() { isPlaying = false; Debug.Log("[device] audio " + name + " stopped"); }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.tag == "MainCamera")
            ?? Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled);
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            var d = p - transform.position;
            var k = Screen.height / (2 * orthographicSize);
            return new Vector3(Screen.width / 2f + d.x * k, Screen.height / 2f + d.y * k, d.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
    }

    public static class Screen
    {
        public static int width => 720;
        public static int height => 1280;
    }
}
