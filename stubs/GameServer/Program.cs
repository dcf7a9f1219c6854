// The game server stand-in as a console program: listens on 127.0.0.1 at the port of the setting
// GAME_SERVER (host:port, default 127.0.0.1:15816) until it is stopped.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        string address = Environment.GetEnvironmentVariable("GAME_SERVER") ?? "127.0.0.1:15816";
        int port = int.Parse(address.Substring(address.LastIndexOf(':') + 1));
        string data = args.Length > 0 ? args[0] : Path.Combine(UnityEngine.EngineRuntime.FindProjectRoot(), "StreamingAssets");
        using (GameServer server = new GameServer(port, data))
        {
            Console.WriteLine("game server on 127.0.0.1:" + server.Port);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }
        return 0;
    }
}
