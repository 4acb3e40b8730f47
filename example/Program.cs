// The host's part: it creates the start object, runs the player loop and takes typed commands on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    private const string Help = "commands: frames N | seconds S | tap PATH | longtap PATH | drag PATH DX DY | "
        + "message OBJECT METHOD [ARG] | pause | resume | screen [PATH] | quit";

    public static void Main()
    {
        EngineLoop.Paced = true;
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunSeconds(1f);
        Console.WriteLine(Help);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        EngineLoop.SendApplicationQuit();
    }

    private static void Run(string[] words)
    {
        switch (words[0])
        {
            case "frames":
                EngineLoop.RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "seconds":
                EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                PointerInput.Tap(Find(words[1]));
                EngineLoop.RunSeconds(0.5f);
                break;
            case "longtap":
                PointerInput.LongTap(Find(words[1]), 1f);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "drag":
                PointerInput.Drag(Find(words[1]), new Vector2(Number(words[2]), Number(words[3])), 10);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "message":
                string arg = words.Length > 3 ? string.Join(" ", words.Skip(3)) : null;
                EngineLoop.Post(() => Find(words[1]).SendMessage(words[2], arg));
                EngineLoop.RunSeconds(0.5f);
                break;
            case "pause":
                EngineLoop.SendApplicationPause(true);
                break;
            case "resume":
                EngineLoop.SendApplicationPause(false);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "screen":
                Print(words.Length > 1 ? Find(words[1]).transform : null);
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    private static GameObject Find(string path)
    {
        GameObject found = GameObject.Find(path);
        if (found == null)
        {
            throw new ArgumentException("no active object " + path);
        }
        return found;
    }

    // What is on screen: the active objects under the canvas (or under PATH) with their texts.
    private static void Print(Transform root)
    {
        if (root == null)
        {
            foreach (Canvas canvas in UnityEngine.Object.FindObjectsOfType<Canvas>().Where(c => c.isRootCanvas))
            {
                Print(canvas.transform, 0);
            }
            return;
        }
        Print(root, 0);
    }

    private static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        Text text = t.GetComponent<Text>();
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && text.text != "" ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            Print(child, depth + 1);
        }
    }
}
