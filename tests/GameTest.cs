/*
 * Base for the game tests. The constructor resets the engine, points the save path at a fresh
 * temporary folder and captures Console.Out, and Dispose undoes all three. Tests then drive the
 * game only through Host: they start a scene, let game time pass, click by name and read the
 * screen lines. They find components by walking the engine's root transforms. Engine state is
 * static, which is why test parallelization is turned off for the whole assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the scenes as the player builds them, with a save folder of its own and what the game
/// prints captured.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string saveFolder = Directory.CreateTempSubdirectory("game").FullName;
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Engine.Reset();
        Application.persistentDataPath = saveFolder;
        // Only Console.Out is captured; Debug.Log writes to standard error, so its messages never
        // reach Printed.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
        Directory.Delete(saveFolder, true);
    }

    protected string Printed { get { return output.ToString(); } }
    protected static PlayerPreferences pp { get { return PlayerPreferences.pp; } }
    protected static ChatHandler Chat { get { return Find<ChatHandler>(); } }
    protected static string Screen { get { return string.Join("\n", Host.Show()); } }

    protected static void Start(string scene = "Main")
    {
        Host.Start(scene);
        Host.Wait(0.5f);
    }

    protected static void Relaunch(string scene = "Main")
    {
        // Resetting the engine leaves the save folder's files in place, so the scene started next
        // reads what the game saved earlier.
        Engine.Reset();
        Start(scene);
    }

    protected static void Wait(float seconds) { Host.Wait(seconds); }
    /// <summary>
    /// Host.Click must return null; any other value fails the test at the click itself.
    /// </summary>
    protected static void Click(string name) { Assert.Null(Host.Click(name)); }

    /// <summary>A first launch of Main: character chosen and signed in.</summary>
    protected static void NewGame(string character = "Male")
    {
        Start();
        Click(character);
        Wait(1);
        Click("SignIn");
        Wait(1);
    }

    /// <summary>Opens a contact's chat and lets it run until an answer is due or the chat is done.</summary>
    protected static void Read(string contact, int index, float seconds = 90)
    {
        if (contact != null) Click(contact);
        Conversation c = Conversation(index);
        // Waits one second per step, for at most seconds steps (90 by default), stopping early
        // once the chat has ended or its next bubble is an answer; 1.5 more seconds then follow.
        for (float t = 0; t < seconds && c.HasConversation() && !c.IsNextBubbleAnswer(); t++) Wait(1);
        Wait(1.5f);
    }

    protected static IEnumerable<T> FindAll<T>()
    {
        // Depth-first walk: the stack pops the last root first and a node's last child first, so
        // Find returns the first match in that order.
        var stack = new Stack<Transform>(Engine.Roots.Select(r => r.transform));
        while (stack.Count > 0)
        {
            Transform t = stack.Pop();
            foreach (T c in t.GetComponents<T>()) yield return c;
            foreach (Transform child in t) stack.Push(child);
        }
    }

    protected static T Find<T>() { return FindAll<T>().First(); }

    protected static GameObject Named(string name) { return FindAll<Transform>().First(t => t.name == name).gameObject; }

    protected static Conversation Conversation(int index) { return Chat.conversations[index]; }

    protected static List<string> Bubbles(int index)
    {
        // Each bubble's text is the Text on the first child of its first child.
        return Conversation(index).transform.Cast<Transform>().Where(t => t.GetComponent<ChatBubble>() != null)
            .Select(t => t.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text).ToList();
    }
}
