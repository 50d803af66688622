// Stands in for the Unity player: starts the publisher's server stand-in on loopback and points the
// federation address setting at it, builds and loads the scenes (Scenes.cs), and plays the commands
// of the README read one a line from a file given as argument or from standard input, printing the
// engine's log and what `show` asks for.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Player
{
    public static int Main(string[] args)
    {
        using atlas.LoopbackServer server = new atlas.LoopbackServer();
        Environment.SetEnvironmentVariable(atlas.LoopbackServer.UrlSetting, server.Url);
        Scenes.Start();
        TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
        for (string line; !EngineHost.QuitRequested && (line = input.ReadLine()) != null;)
        {
            if (line.Trim().Length > 0 && !line.StartsWith("#"))
            {
                Console.WriteLine("> " + line.Trim());
                Run(line.Trim());
            }
        }
        return 0;
    }

    /// <summary>Plays one command line: wait, tap, click, hold, type, key, focus, show or quit.</summary>
    public static void Run(string line)
    {
        string[] w = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string arg = w.Length > 1 ? w[1] : string.Empty;
        string last = arg.Contains(' ') ? arg.Substring(arg.LastIndexOf(' ') + 1) : arg;
        string head = arg.Contains(' ') ? arg.Substring(0, arg.LastIndexOf(' ')) : arg;
        switch (w[0])
        {
            case "wait":
                EngineHost.Wait(F(arg));
                return;
            case "tap":
                Vector2 at = new Vector2(F(head), F(last));
                if (!OnBanner(at) || ATLAS_StandIn_TapBanner() == 0)
                {
                    EngineHost.Tap(at);
                }
                break;
            case "click":
            case "hold":
                GameObject target = w[0] == "click" ? Find<Selectable>(arg, s => s is Button || s is Toggle, s => s.interactable)
                    : Find<Behaviour>(head, c => true, c => true);
                if (target == null)
                {
                    Console.WriteLine("nothing active to press named '" + (w[0] == "click" ? arg : head) + "'");
                    return;
                }
                EngineHost.PointerDown(target);
                if (w[0] == "hold")
                {
                    EngineHost.Wait(F(last));
                }
                EngineHost.PointerUp(target);
                break;
            case "type":
                string field = arg.Split(' ')[0], text = arg.Substring(field.Length).Trim();
                GameObject box = Find<Selectable>(field, s => s is InputField || s is TMP_InputField, s => s.interactable);
                if (box != null && box.GetComponent<InputField>() is InputField input)
                {
                    input.text = text;
                }
                else if (box != null)
                {
                    box.GetComponent<TMP_InputField>().text = text;
                }
                break;
            case "key":
                EngineHost.KeyDown(Enum.Parse<KeyCode>(arg));
                break;
            case "focus":
                EngineHost.SetFocus(bool.Parse(arg));
                break;
            case "show":
                Show();
                return;
            case "quit":
                Application.Quit();
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        EngineHost.Step();
    }

    static void Show()
    {
        var texts = Object.FindObjectsOfType<Text>().Select(t => (t.name, t.text))
            .Concat(Object.FindObjectsOfType<TMP_Text>().Select(t => (t.name, t.text))).Where(t => !string.IsNullOrEmpty(t.text))
            .Concat(Object.FindObjectsOfType<Slider>().Select(s => (s.name, s.value.ToString("0.##", CultureInfo.InvariantCulture))));
        foreach (IGrouping<string, (string name, string text)> g in texts.GroupBy(t => t.name))
        {
            Console.WriteLine("  " + g.Key + ": " + string.Join(" | ", g.Select(t => t.text.Replace("\n", " / "))));
        }
        Console.WriteLine("  buttons: " + string.Join(", ", Object.FindObjectsOfType<Selectable>().Where(s => s is Button || s is Toggle)
            .Select(s => Path(s.transform) + (s is Toggle t ? (t.isOn ? " [on]" : " [off]") : "") + (s.interactable ? "" : " (locked)"))));
    }

    // The first active object of that name, or whose path ends with it, or whose label says it.
    static GameObject Find<T>(string name, Func<T, bool> kind, Func<T, bool> usable) where T : Component
    {
        T found = Object.FindObjectsOfType<T>().Where(kind).Where(usable).FirstOrDefault(c => c.name == name || ("/" + Path(c.transform)).EndsWith("/" + name)
            || c.GetComponentInChildren<Text>()?.text == name);
        return found != null ? found.gameObject : null;
    }

    // The SDK stand-in's banner takes a tap on it while one is shown (its reward comes as the SDK sends it).
    [DllImport("Atlas")] static extern int ATLAS_StandIn_TapBanner();

    // On the banner: its size (dp) at the top centre of the screen, where the game shows it.
    static bool OnBanner(Vector2 at)
    {
        int w = 0, h = 0;
        atlas.AdsManager.GetBannerSize(ref w, ref h);
        float dp = Screen.dpi / 160f;
        return at.y >= 1920f - h * dp && Mathf.Abs(at.x - 540f) <= w * dp / 2f;
    }

    static float F(string number) => float.Parse(number, CultureInfo.InvariantCulture);

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}
