// The host: does the Unity player's part for the game's scripts. It lays out the paths, puts
// VersionChecker on a new GameObject (the scene's start), runs frames in real time and reads
// commands from standard input:
//   show | click <text> | click <x> <y> | type <text> | key <KeyCode> | wait <seconds> | quit
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The target frame length, 1/30 s or about 33.3 ms, gives about 30 frames a second. Run also
    /// uses it to space commands two frames apart.
    /// </summary>
    private const float FrameTime = 1f / 30f;

    public static int Main(string[] args)
    {
        string root = EngineRuntime.FindProjectRoot();
        // The data folder defaults to bike-shooter under the user's local application data. --data
        // replaces it with a full path.
        string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "bike-shooter");
        // Options come in name/value pairs. Stepping by two while i + 1 < args.Length ignores a
        // trailing name that has no value.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data")
                data = Path.GetFullPath(args[i + 1]);
            else if (args[i] == "--screen")
            {
                // The size is given as WIDTHxHEIGHT, so "800x600" sets the width to 800 and the
                // height to 600.
                string[] size = args[i + 1].Split('x');
                Screen.width = int.Parse(size[0]);
                Screen.height = int.Parse(size[1]);
            }
        }
        EngineRuntime.UseFolders(root, data);
        // When the environment variable is set, it replaces the version-check address. Otherwise
        // the value already in VersionChecker stays.
        VersionChecker.VERSION_CHECK_URL = Environment.GetEnvironmentVariable("VERSION_CHECK_URL") ?? VersionChecker.VERSION_CHECK_URL;
        EngineRuntime.Reset();
        new GameObject("VersionChecker").AddComponent<VersionChecker>();
        Console.WriteLine("started; log: " + EngineRuntime.LogPath);

        // ReadLine blocks, so standard input is read on its own thread. The frame loop only polls
        // this collection with TryTake, so frames keep running while no command arrives.
        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                commands.Add(line);
            // End of input marks the collection complete. Once it is drained, the loop below
            // stops.
            commands.CompleteAdding();
        });
        // A background thread still blocked in ReadLine does not keep the process alive after Main
        // returns.
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        // The first second is the player's start; commands are taken after it.
        double waitUntil = 1.0;
        while (!EngineRuntime.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            // Each frame gets the real time since the previous one, including the sleep and any
            // command run. The first frame gets the time since the clock started.
            EngineRuntime.Frame((float)(now - last));
            last = now;
            // At most one command is taken per frame, and only once waitUntil is reached. For
            // example, after "wait 2" at now = 5.0, nothing is read until 7.0, though frames keep
            // running.
            if (now >= waitUntil)
            {
                string command;
                if (commands.TryTake(out command))
                {
                    waitUntil = Run(command.Trim(), now);
                }
                else if (commands.IsCompleted)
                {
                    break;
                }
            }
            // The loop sleeps for what remains of the frame: a frame that took 10 ms sleeps about
            // 23 ms. A frame longer than FrameTime does not sleep.
            double sleep = FrameTime - (clock.Elapsed.TotalSeconds - now);
            if (sleep > 0)
                Thread.Sleep(TimeSpan.FromSeconds(sleep));
        }
        EngineRuntime.Shutdown();
        return 0;
    }

    // Runs one command; gives the time until which the next one waits.
    private static double Run(string command, double now)
    {
        // The command is split only at the first space, so "click Start Game" gives "click" with
        // the argument "Start Game".
        string[] parts = command.Split(new[] { ' ' }, 2);
        string arg = parts.Length > 1 ? parts[1].Trim() : string.Empty;
        switch (parts[0])
        {
            case "show":
                Console.Write(GUI.Describe());
                Console.WriteLine("-- level \"" + Application.loadedLevelName + "\"; GUI scripts: " + string.Join(", ", EngineRuntime.GUIScripts()));
                break;
            case "click":
                string[] xy = arg.Split(' ');
                float x, y;
                // Two numbers, read with a dot as the decimal point, click that point. Anything
                // else falls through to a text search of the last drawn frame.
                if (xy.Length == 2 && float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    && float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Input.QueueClick(x, y);
                    break;
                }
                // An exact text match is preferred over a partial one, and among matches the last
                // item drawn is chosen. Its rectangle's centre is clicked.
                DrawnItem item = GUI.LastFrame.FindLast(d => d.Text == arg) ?? GUI.LastFrame.FindLast(d => d.Text.Contains(arg));
                if (item == null)
                    Console.WriteLine("nothing drawn holds \"" + arg + "\"");
                else
                    Input.QueueClick(item.Rect.center.x, item.Rect.center.y);
                break;
            case "type":
                if (!TouchScreenKeyboard.Type(arg))
                    Console.WriteLine("no keyboard is open");
                break;
            case "key":
                KeyCode key;
                if (Enum.TryParse(arg, out key))
                    Input.QueueKey(key);
                else
                    Console.WriteLine("unknown key " + arg);
                break;
            case "wait":
                // "wait" is the only command whose delay comes from its argument: "wait 1.5" at
                // now = 3 gives 4.5.
                return now + double.Parse(arg, CultureInfo.InvariantCulture);
            case "quit":
                // The loop checks this flag before the next frame, so Shutdown follows without
                // another frame.
                EngineRuntime.QuitRequested = true;
                break;
            case "":
                break;
            default:
                Console.WriteLine("commands: show, click <text>, click <x> <y>, type <text>, key <KeyCode>, wait <seconds>, quit");
                break;
        }
        // Every other command holds the next one back two frames, about 67 ms.
        return now + FrameTime * 2;
    }
}
