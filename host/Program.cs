// The start: does the engine's part for the game's scripts. It adds the scene's script to a new
// GameObject, runs frames at real-time pace and takes commands from standard input, one a line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Priralin;
using UnityEngine;

public static class Program
{
    private static readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    private static readonly Stopwatch clock = Stopwatch.StartNew();
    private static long frames;

    /// <summary>
    /// False runs frames as fast as they come, for tests.
    /// </summary>
    public static bool realTime = true;

    public static void Main(string[] args)
    {
        string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "priralin", "PlayerPrefs.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(prefs));
        Start(args.Length > 0 ? args[0] : "game", prefs);

        Thread reader = new Thread(ReadInput);
        reader.IsBackground = true;
        reader.Start();

        while (!Player.quit)
        {
            string line;
            if (lines.TryTake(out line))
            {
                if (line == null || !Execute(line.Trim()))
                {
                    break;
                }
            }
            else
            {
                Frame();
            }
        }
        Player.SendToAll("OnApplicationQuit", null);
    }

    /// <summary>
    /// A new run of the scene's script (game or UISystemDemo) with the preferences of the given file
    /// (null: a fresh store in memory).
    /// </summary>
    public static void Start(string script, string prefsPath)
    {
        Player.Reset(prefsPath);
        if (script == "UISystemDemo")
        {
            Player.Run<UISystemDemo>();
        }
        else
        {
            Player.Run<game>();
        }
    }

    private static void ReadInput()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            lines.Add(line);
        }
        lines.Add(null);
    }

    /// <summary>
    /// One frame, held to 60 frames a second of real time.
    /// </summary>
    private static void Frame()
    {
        Player.Frame();
        frames++;
        if (!realTime)
        {
            return;
        }
        long wait = frames * 1000 / 60 - clock.ElapsedMilliseconds;
        if (wait > 0)
        {
            Thread.Sleep((int)wait);
        }
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count && !Player.quit; i++)
        {
            Frame();
        }
    }

    /// <summary>
    /// Carries out one command; false when the player should stop.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] words = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }
        switch (words[0])
        {
            case "quit":
                return false;
            case "wait":
                Frames((int)(60 * float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
                break;
            case "tap":
                Press(Screen.width / 2f, Screen.height / 2f, 0);
                break;
            case "click":
            case "drag":
                // A name may hold spaces: it runs to the end of the line, or up to a drag's distance.
                int nameWords = words[0] == "drag" ? words.Length - 2 : words.Length - 1;
                string name = string.Join(" ", words, 1, nameWords);
                UIControl control = Find(name);
                if (control == null)
                {
                    Console.WriteLine("No visible control named " + name);
                    break;
                }
                Rect r = control.ComputeFinalDimensions();
                Press(r.x + r.width / 2, r.y + r.height / 2, words[0] == "drag" ? float.Parse(words[words.Length - 1]) : 0);
                break;
            case "key":
                Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                Frame();
                break;
            case "screen":
                PrintScreen();
                break;
            case "debug":
                for (int i = 0; i < DebugMenu.Count; i++)
                {
                    if (words.Length == 1 || int.Parse(words[1]) == i)
                    {
                        Console.WriteLine("debug " + i + ": " + DebugMenu.Option(i, words.Length > 1));
                    }
                }
                break;
            case "focus":
                Player.SendToAll("OnApplicationFocus", words[1] == "on");
                break;
            case "pause":
                Player.SendToAll("OnApplicationPause", words[1] == "on");
                break;
            case "size":
                Screen.SetResolution(int.Parse(words[1]), int.Parse(words[2]), false);
                Frame();
                break;
            default:
                Console.WriteLine("Unknown command: " + words[0]);
                break;
        }
        return !Player.quit;
    }

    /// <summary>
    /// Presses the mouse at the point, moves it down by dy pixels over ten frames, and lets it go.
    /// </summary>
    private static void Press(float x, float y, float dy)
    {
        Player.SetMouse(x, y, true);
        Frame();
        int steps = dy == 0 ? 0 : 10;
        for (int i = 1; i <= steps; i++)
        {
            Player.SetMouse(x, y + dy * i / steps, true);
            Frame();
        }
        Player.SetMouse(x, y + dy, false);
        Frame();
    }

    /// <summary>
    /// Every control of both UI systems on screen: the old system's first, then the config-built ones.
    /// </summary>
    private static List<UIControl> Controls()
    {
        List<UIControl> all = new List<UIControl>(UISystem.GetAllControls());
        if (game.The != null && game.The.ui != null)
        {
            all.AddRange(game.The.ui.FindControls<UIControl>(null, true));
        }
        List<UIControl> shown = new List<UIControl>();
        foreach (UIControl c in all)
        {
            if (c.BranchVisible() && !(c is UIControl_Text && ((UIControl_Text)c).GetAlpha() <= 0))
            {
                shown.Add(c);
            }
        }
        return shown;
    }

    public static UIControl Find(string name)
    {
        List<UIControl> shown = Controls();
        for (int i = shown.Count - 1; i >= 0; i--)
        {
            if (shown[i].id == name)
            {
                return shown[i];
            }
        }
        return null;
    }

    private static void PrintScreen()
    {
        if (game.The != null)
        {
            Console.WriteLine("screen: " + (game.CurrentScreen == null ? "none" : game.CurrentScreen.GetType().Name));
            AudioSource music = SoundManager.instance == null ? null : SoundManager.instance.PlayingBackground;
            Console.WriteLine("music: " + (music != null && music.isPlaying ? music.clip.name : "none"));
        }
        foreach (UIControl c in Controls())
        {
            Rect r = c.ComputeFinalDimensions();
            string text = c is UIControl_Text ? ((UIControl_Text)c).GetText() : (c is UIControl_Label ? ((UIControl_Label)c).text : null);
            Console.WriteLine("  " + c.id + " [" + (int)r.x + "," + (int)r.y + " " + (int)r.width + "x" + (int)r.height + "]"
                + (c.enabled ? "" : " disabled")
                + (c is UIControl_ToggleButton && ((UIControl_ToggleButton)c).selected ? " selected" : "")
                + (text == null ? "" : " \"" + text.Replace("\n", "\\n") + "\""));
        }
    }
}
