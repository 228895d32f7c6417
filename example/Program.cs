// The host's part (see README): what Unity does around the game's scripts. It builds the scenes, turns typed
// commands into mouse events and button presses, runs the stand-in's loop and prints what the screen shows.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    static GameObject pressed;

    public static void Main()
    {
        Console.Write(Start());
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
            Console.Write(Command(line));
    }

    /// <summary>Loads MenuScene, as the game starts, and returns the screen after its first frame.</summary>
    public static string Start()
    {
        Scenes.Register();
        Engine.LoadScene("MenuScene");
        Engine.Step();
        return Screen();
    }

    /// <summary>Runs one typed command, at least one frame, and returns the screen.</summary>
    public static string Command(string line)
    {
        var words = line.Trim().Split(' ', 2);
        var argument = words.Length > 1 ? words[1] : "";
        switch (words[0])
        {
            case "type":
                Engine.Live().Select(g => g.GetComponent<InputField>()).First(f => f != null).text = argument;
                break;
            case "press":
                var script = Engine.Live().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponentsInChildren<MonoBehaviour>())
                    .FirstOrDefault(b => b.GetType().GetMethod(argument, Type.EmptyTypes) != null);
                if (script == null) return $"no button for {argument}\n";
                Engine.Call(script, argument, null);
                break;
            case "click":
                Down(argument);
                Engine.Step();
                pressed?.SendMessage("OnMouseUp");
                break;
            case "down":
                Down(argument);
                break;
            case "move":
                Input.mousePosition = Point(argument);
                break;
            case "up":
                pressed?.SendMessage("OnMouseUp");
                break;
            case "wait":
                Engine.Run(float.Parse(argument, CultureInfo.InvariantCulture) - Engine.FixedStep);
                break;
            default:
                return $"unknown command: {line}\n";
        }
        Engine.Step();
        return Screen();
    }

    /// <summary>The mouse pressed on the ground under the point.</summary>
    static void Down(string argument)
    {
        Input.mousePosition = Point(argument);
        var camera = Engine.Live().Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
        pressed = camera != null && Physics.Raycast(camera.ScreenPointToRay(Input.mousePosition), out var hit, 500, 256) ? hit.collider.gameObject : null;
        pressed?.SendMessage("OnMouseDown");
    }

    static Vector3 Point(string argument)
    {
        var xy = argument.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        return new Vector3(xy[0], xy[1], 0);
    }

    /// <summary>The windows and panels shown, and each Text shown with its text.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder($"== {Engine.CurrentScene} ==\n");
        foreach (var t in GameObject.Find("Canvas").GetComponentsInChildren<Transform>().Skip(1).Where(t => t.gameObject.activeInHierarchy))
        {
            var text = t.GetComponent<Text>();
            screen.AppendLine(text != null ? $"  {t.gameObject.name}: {text.text}" : $"[{t.gameObject.name}]");
        }
        return screen.ToString();
    }
}
