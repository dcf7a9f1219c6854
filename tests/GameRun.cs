using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// Plays the Unity player's part for a test, as the host does: paths, the start object, frames,
// and clicks on what was drawn.
public class GameRun : IDisposable
{
    public const float Step = 1f / 30f;
    public static readonly string Root = EngineRuntime.FindProjectRoot();
    public readonly string DataPath;

    public GameRun()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "bike-test-" + Guid.NewGuid().ToString("N"));
        EngineRuntime.UseFolders(Root, DataPath);
        EngineRuntime.Reset();
        EngineRuntime.AwaitRequests = true;
        UnityEngine.Random.InitState(1);
        // Nothing answers version checks or music downloads here unless a test serves them: the
        // requests are refused at once.
        VersionChecker.VERSION_CHECK_URL = "http://127.0.0.1:9/check?gameid=";
        if (Environment.GetEnvironmentVariable("DOWNLOAD_SERVER_URL") == null)
            Environment.SetEnvironmentVariable("DOWNLOAD_SERVER_URL", "http://127.0.0.1:9");
    }

    public GameServer Server;

    public void Start()
    {
        new GameObject("VersionChecker").AddComponent<VersionChecker>();
    }

    /// <summary>Starts the game server stand-in on a free port and points the network library at it.</summary>
    public GameServer StartServer(string account = "rider")
    {
        Server = new GameServer(0, Path.Combine(Root, "StreamingAssets"));
        molonetwork.unity.NetworkAPI.ServerAddress = "127.0.0.1:" + Server.Port;
        dorlatro.login.unity.LoginAPI.Account = account;
        return Server;
    }

    public GameServer.Pilot AddPilot(string account, string name, int gold)
    {
        GameServer.Pilot pilot = new GameServer.Pilot();
        pilot.Account = account;
        pilot.Name = name;
        pilot.Camp = 1;
        pilot.Model = 1;
        pilot.Id = 100 + Server.Pilots.Count;
        pilot.Gold = gold;
        lock (Server.Pilots)
            Server.Pilots[account] = pilot;
        return pilot;
    }

    public eGUIType Screen
    {
        get { return GUIManager.getInstance != null ? GUIManager.getInstance.ECurrentGUIType : eGUIType.NUM; }
    }

    public void UntilScreen(eGUIType type, float maxSeconds = 10f)
    {
        Until(() => Screen == type && !GUIManager.getInstance.isLoading(), maxSeconds, type.ToString());
        Run(0.5f);
    }

    /// <summary>From the start to the LOGIN screen: past the lobby dialog and the platform sign-in.</summary>
    public void SignIn()
    {
        Start();
        Until(() => Shows("忽略"), 5f, "the lobby dialog");
        Click("忽略");
        UntilScreen(eGUIType.LOGIN);
    }

    /// <summary>From LOGIN to MAIN as a known pilot, its buttons revealed.</summary>
    public void LogInToMain()
    {
        Click("登入");
        UntilScreen(eGUIType.MAIN);
        Run(1f);
    }

    /// <summary>How many messages of that type the server received.</summary>
    public int Count<T>() where T : MsgBase
    {
        lock (Server.Received)
            return Server.Received.FindAll(m => m is T).Count;
    }

    public T Sent<T>() where T : MsgBase
    {
        lock (Server.Received)
            return (T)Server.Received.FindLast(m => m is T);
    }

    /// <summary>The number drawn in digit textures of a name prefix, read left to right.</summary>
    public string DrawnNumber(string digitPrefix)
    {
        List<DrawnItem> digits = GUI.LastFrame.FindAll(d => d.Kind == "Texture" && d.Text.StartsWith(digitPrefix));
        digits.Sort((a, b) => a.Rect.x.CompareTo(b.Rect.x));
        string number = string.Empty;
        foreach (DrawnItem d in digits)
            number += d.Text.Substring(digitPrefix.Length);
        return number;
    }

    public void Run(float seconds)
    {
        EngineRuntime.Run(seconds, Step);
    }

    // Frames run faster than real time; a short real pause each frame lets the servers answer.
    public void Until(Func<bool> condition, float maxSeconds, string what)
    {
        for (float t = 0f; !condition(); t += Step)
        {
            Assert.True(t <= maxSeconds, "timed out waiting for " + what + "\n" + GUI.Describe());
            EngineRuntime.Frame(Step);
            System.Threading.Thread.Sleep(1);
        }
    }

    public DrawnItem Drawn(string text)
    {
        return GUI.LastFrame.FindLast(d => d.Text.Contains(text));
    }

    public bool Shows(string text)
    {
        return Drawn(text) != null;
    }

    public void Click(string text)
    {
        DrawnItem item = Drawn(text);
        Assert.True(item != null, "nothing drawn holds \"" + text + "\"\n" + GUI.Describe());
        Input.QueueClick(item.Rect.center.x, item.Rect.center.y);
        Run(2 * Step);
    }

    public void Dispose()
    {
        EngineRuntime.Shutdown();
        if (Server != null)
            Server.Dispose();
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
