using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part of a person's commands: what is on screen, taps, typing, keys and the passing
/// of game time, frame by frame.
/// </summary>
public static class Host
{
    public const float FrameTime = 1f / 30;

    public static void Start(string scene)
    {
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Engine.Step(0);
    }

    /// <summary>Lets that much game time pass, a frame at a time.</summary>
    public static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) Engine.Step(FrameTime);
    }

    /// <summary>Carries out one command; returns what it prints and how many seconds to wait after it.</summary>
    public static string Run(string line, out float wait)
    {
        wait = 0;
        string[] parts = line.Trim().Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "show": return string.Join(Environment.NewLine, Show());
            case "click": return Click(arg);
            case "type":
                InputField field = Visible(false).SelectMany(go => go.GetComponents<InputField>()).FirstOrDefault();
                if (field == null) return "no input field";
                field.text = arg;
                return null;
            case "key":
                if (!Enum.TryParse(arg, out KeyCode key)) return "unknown key " + arg;
                Engine.PressKey(key);
                return null;
            case "wait":
                if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out wait)) return "wait takes seconds";
                return null;
            case "": return null;
            default: return "commands: show, click NAME, type TEXT, key Escape, wait N, quit";
        }
    }

    /// <summary>The visible texts, and the buttons as [Name].</summary>
    public static List<string> Show()
    {
        var lines = new List<string>();
        foreach (GameObject go in Visible(true))
        {
            foreach (Text t in go.GetComponents<Text>()) if (t.enabled && t.text.Trim() != "") lines.Add(t.text);
            foreach (TMPro.TextMeshPro t in go.GetComponents<TMPro.TextMeshPro>()) lines.Add(t.text);
            foreach (Button b in go.GetComponents<Button>()) lines.Add("[" + go.name + "]");
        }
        return lines;
    }

    /// <summary>Taps the first active, interactable button of that name that no canvas group above it blocks.</summary>
    public static string Click(string name)
    {
        Button button = Visible(false, blockedToo: false).Where(go => go.name == name)
            .SelectMany(go => go.GetComponents<Button>()).FirstOrDefault(b => b.interactable);
        if (button == null) return "no button " + name;
        button.onClick.Invoke();
        return null;
    }

    /// <summary>Active objects, depth first; without what a transparent group hides (onScreen) or a group blocks.</summary>
    static IEnumerable<GameObject> Visible(bool onScreen, bool blockedToo = true)
    {
        var stack = new Stack<Transform>(Engine.Roots.Reverse().Select(go => go.transform));
        while (stack.Count > 0)
        {
            GameObject go = stack.Pop().gameObject;
            if (!go.activeSelf) continue;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (onScreen && group != null && group.alpha <= 0) continue;
            if (!blockedToo && group != null && (!group.blocksRaycasts || !group.interactable)) continue;
            yield return go;
            for (int i = go.transform.childCount - 1; i >= 0; i--) stack.Push(go.transform.GetChild(i));
        }
    }
}
