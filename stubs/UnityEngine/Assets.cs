// Stand-in for the Unity engine: assets (text, sprites, clips, fonts, materials), Resources.Load,
// audio sources and the plain rendering components. Placeholders are made by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(string name) { this.name = name; }
        public void SetFloat(string property, float value) { floats[property] = value; }
    }

    public class Font : Object
    {
        public Material material;
        public Font(string name) { this.name = name; material = new Material(name); }
    }

    public static class Resources
    {
        static readonly string[] imageExtensions = { ".png", ".jpg", ".jpeg" };

        public static Object Load(string path) { return Load<Object>(path); }

        /// <summary>The file Application.dataPath/Resources/PATH with any extension; null when absent.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string full = Path.Combine(Application.dataPath, "Resources", path);
            string dir = Path.GetDirectoryName(full), name = Path.GetFileName(full);
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == name) : null;
            if (file == null) return null;
            // An image file always becomes a Sprite here, even for Load(path) with no type, where
            // Unity returns the Texture2D.
            Object asset = imageExtensions.Contains(Path.GetExtension(file).ToLowerInvariant())
                ? new Sprite(name) : new TextAsset(File.ReadAllText(file)) { name = name };
            return asset as T;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Play only writes to the console. isPlaying stays true until Stop, while Unity clears it
        /// when a clip that does not loop has ended.
        /// </summary>
        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("sound: play " + (clip == null ? "nothing" : clip.name));
        }

        public void Stop()
        {
            if (isPlaying) Console.WriteLine("sound: stop " + (clip == null ? "nothing" : clip.name));
            isPlaying = false;
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool blocksRaycasts = true;
        public bool interactable = true;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer { }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color = Color.white;
    }
}
