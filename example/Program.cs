// The host's part: it creates the start object, runs the player loop and takes typed commands on standard input.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The usage text is printed after startup and again for any unknown command. Brackets mark
    /// optional arguments, and a PATH may use #N as FindNth reads it.
    /// </summary>
    private const string Help = "commands: frames N | seconds S | tap PATH [X Y] | longtap PATH [X Y] | drag PATH DX DY | "
        + "pinch PATH SCALE [DX DY] | down PATH [X Y] | move DX DY | up | where PATH | "
        + "message OBJECT METHOD [ARG] | pause | resume | offline | online | screen [PATH] | quit";

    public static void Main()
    {
        EngineLoop.Paced = true;
        // Creates the start object before any loop call, then gives it one second of loop time
        // before the first command is read.
        new GameObject("MainManager").AddComponent<MainManager>();
        EngineLoop.RunSeconds(1f);
        Console.WriteLine(Help);
        string line;
        // Input ends at quit or at the end of standard input, when ReadLine returns null; both
        // cases fall through to SendApplicationQuit.
        while ((line = Console.ReadLine()) != null)
        {
            // Only spaces separate words, and runs of spaces collapse. A blank line leaves no
            // words and is skipped.
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            // A failing command, such as one with a missing argument, a number that won't parse or
            // an unknown path from Find, is printed as an error and the next line is read.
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
        // Tap, longtap, drag, pinch, up, message and resume then run half a second so the game
        // reacts before the next line. Down and move do not, so a press can be held and moved over
        // several commands.
        switch (words[0])
        {
            case "frames":
                EngineLoop.RunFrames(int.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "seconds":
                EngineLoop.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "tap":
                PointerInput.Tap(Point(words));
                EngineLoop.RunSeconds(0.5f);
                break;
            case "longtap":
                PointerInput.LongTap(Point(words), 1f);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "drag":
                PointerInput.Drag(PointerInput.ScreenPoint(Find(words[1])), new Vector2(Number(words[2]), Number(words[3])), 10);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "pinch":
                // The offset is used only when both DX and DY are given; otherwise it is zero.
                PointerInput.Pinch(Find(words[1]), Number(words[2]),
                    words.Length > 4 ? new Vector2(Number(words[3]), Number(words[4])) : Vector2.zero, 10);
                EngineLoop.RunSeconds(0.5f);
                break;
            case "down":
                PointerInput.Down(Point(words));
                break;
            case "move":
                // Starts from wherever Input.mousePosition puts the pointer now and moves it by DX
                // DY.
                PointerInput.Slide(Input.mousePosition, new Vector2(Number(words[1]), Number(words[2])), 10);
                break;
            case "up":
                PointerInput.Up();
                EngineLoop.RunSeconds(0.5f);
                break;
            case "where":
                Where(Find(words[1]));
                break;
            case "message":
                // Words after METHOD are rejoined with single spaces; with none, the argument is
                // the empty string.
                string arg = words.Length > 3 ? string.Join(" ", words.Skip(3)) : "";
                // Find runs inside the posted action, so the object is looked up only when that
                // action is invoked.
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
            case "offline":
                Application.internetReachability = NetworkReachability.NotReachable;
                break;
            case "online":
                Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                break;
            case "screen":
                Print(words.Length > 1 ? Find(words[1]).transform : null);
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }

    /// <summary>
    /// Invariant culture, so "0.5" parses the same whatever the machine's locale.
    /// </summary>
    private static float Number(string word)
    {
        return float.Parse(word, CultureInfo.InvariantCulture);
    }

    // A finger on the object's centre on the screen, or X Y pixels from it when they follow the path.
    private static Vector2 Point(string[] words)
    {
        // Example: "tap Canvas/Play 10 -5" gives the centre plus (10, -5); a lone X with no Y is
        // ignored.
        Vector2 centre = PointerInput.ScreenPoint(Find(words[1]));
        return words.Length > 3 ? centre + new Vector2(Number(words[2]), Number(words[3])) : centre;
    }

    private static GameObject Find(string path)
    {
        // Only a path containing # goes through FindNth; all others use GameObject.Find, which
        // finds active objects only.
        GameObject found = path.Contains('#') ? FindNth(path) : GameObject.Find(path);
        if (found == null)
        {
            throw new ArgumentException("no active object " + path);
        }
        return found;
    }

    // A path whose parts may name the Nth (from 0) of the children so named: NewViewElement(Clone)#3.
    private static GameObject FindNth(string path)
    {
        // The first part goes to GameObject.Find as written, so #N is not read there; each later
        // part is matched against direct children. Example: Canvas/List/Item#2 takes Canvas, then
        // its first child named List, then the third child named Item. A miss at any step makes
        // found null, and the ?. keeps it null.
        string[] parts = path.Split('/');
        Transform found = GameObject.Find(parts[0])?.transform;
        foreach (string[] part in parts.Skip(1).Select(p => p.Split('#')))
        {
            found = found?.Cast<Transform>().Where(c => c.name == part[0]).Skip(part.Length > 1 ? int.Parse(part[1]) : 0).FirstOrDefault();
        }
        // Inactive children can be passed through on the way, but an object that isn't active in
        // the hierarchy is returned as null.
        return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
    }

    // Where an object is (screen pixels under the canvas), how it is turned, a camera's or a UI object's size, a graphic's colour.
    private static void Where(GameObject found)
    {
        // The size part is added for a camera (its orthographic size) and for a RectTransform (its
        // rect size); the colour part appears only when a Graphic is present.
        Camera camera = found.GetComponent<Camera>();
        Console.WriteLine(found.name + " position " + found.transform.position + " rotation " + found.transform.rotation.eulerAngles
            + (camera != null ? " size " + camera.orthographicSize.ToString(CultureInfo.InvariantCulture) : "")
            + (found.transform is RectTransform rect ? " size " + rect.rect.size : "")
            + (found.GetComponent<Graphic>() is Graphic graphic ? " colour " + graphic.color : ""));
    }

    // What is on screen: the active objects under the canvas (or under PATH) with their texts.
    private static void Print(Transform root)
    {
        if (root == null)
        {
            // FindObjectsOfType returns active objects only, and nested canvases are left out so
            // each one is printed once, under its root.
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
        // An inactive object is skipped together with its whole subtree.
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        Text text = t.GetComponent<Text>();
        // Two spaces of indent per depth; the text in quotes follows only when it isn't empty.
        Console.WriteLine(new string(' ', depth * 2) + t.name + (text != null && text.text != "" ? " \"" + text.text + "\"" : ""));
        foreach (Transform child in t)
        {
            Print(child, depth + 1);
        }
    }
}
