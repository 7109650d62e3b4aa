// Stand-in for the Unity engine: UnityEngine.UI (texts, images, buttons, input fields, scroll
// views and a plain layout estimate), UnityEngine.Video, UnityEngine.SceneManagement and TMPro.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        Material graphicMaterial;
        public Material material { get { return graphicMaterial ?? (graphicMaterial = new Material("UI")); } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public float preferredWidth { get { return LayoutUtility.Width(this); } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent
        {
            readonly List<Action> calls = new List<Action>();
            public void AddListener(Action call) { calls.Add(call); }
            public void Invoke() { foreach (Action call in calls.ToArray()) call(); }
        }

        [NonSerialized] public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class InputField : Selectable
    {
        public string text = "";
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content;
    }

    /// <summary>A plain estimate: half the font size a character, lines wrapped at the rect's width.</summary>
    public static class LayoutUtility
    {
        internal static float Width(Text t) { return t.text.Length * t.fontSize * 0.5f; }

        public static float GetPreferredWidth(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            return t == null ? 0 : Width(t);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            if (t == null) return 0;
            float lines = Math.Max(1, (float)Math.Ceiling(Width(t) / Math.Max(1, rect.sizeDelta.x)));
            return lines * t.fontSize * 1.2f;
        }
    }
}

namespace UnityEngine.Video
{
    public class VideoPlayer : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();

        /// <summary>Host side: the code that builds a scene, in place of the engine's scene file.</summary>
        public static void Register(string name, Action builder) { builders[name] = builder; }

        /// <summary>Loads at the end of the frame: every root not kept is destroyed, then the scene is built.</summary>
        public static void LoadScene(string name)
        {
            if (!builders.ContainsKey(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            Engine.sceneToLoad = name;
        }

        internal static void Build(string name) { builders[name](); }
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }

    public class TextMeshPro : UnityEngine.MonoBehaviour
    {
        public TextAlignmentOptions alignment;
        public float fontSize;
        public string text = "";
        public UnityEngine.Color color = UnityEngine.Color.white;
    }
}
