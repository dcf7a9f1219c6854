using System;
using System.IO;
using UnityEngine;
using Xunit;

// Plays the Unity player's part for a test, as the host does: paths, the start object, frames,
// and clicks on what was drawn.
public class GameRun : IDisposable
{
    public const float Step = 1f / 30f;
    public static readonly string Root = FindRoot();
    public readonly string DataPath;

    public GameRun()
    {
        DataPath = Path.Combine(Path.GetTempPath(), "bike-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
        EngineRuntime.StreamingAssetsPath = new Uri(Path.Combine(Root, "StreamingAssets")).AbsoluteUri;
        EngineRuntime.ResourcesPath = Path.Combine(Root, "Resources");
        EngineRuntime.PersistentDataPath = DataPath;
        EngineRuntime.LogPath = Path.Combine(DataPath, "Player.log");
        EngineRuntime.Reset();
        EngineRuntime.AwaitRequests = true;
        UnityEngine.Random.InitState(1);
        // Nothing answers version checks here: the request is refused at once.
        VersionChecker.VERSION_CHECK_URL = "http://127.0.0.1:9/check?gameid=";
    }

    private static string FindRoot()
    {
        string dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "StreamingAssets")))
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        return dir;
    }

    public void Start()
    {
        new GameObject("VersionChecker").AddComponent<VersionChecker>();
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
        try
        {
            Directory.Delete(DataPath, true);
        }
        catch (IOException)
        {
        }
    }
}
