using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

// A python3 server on 127.0.0.1 for one test, stopped when disposed: a static file server
// (http.server) or an anonymous read-only FTP server (pyftpdlib, Debian's python3-pyftpdlib,
// which installs for the system's python3). It serves a new temporary folder, Root, deleted with
// it, and keeps the lines the server logs.
public sealed class LocalServer : IDisposable
{
    private static readonly string Python = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
    private readonly Process m_process;
    private readonly List<string> m_log = new List<string>();
    public readonly string Url;
    public readonly string Root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "bike-server-" + Guid.NewGuid().ToString("N"))).FullName;

    public static LocalServer Http()
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return new LocalServer(port, "http://127.0.0.1:" + port, "http.server", "--bind", "127.0.0.1", port.ToString(), "--directory");
    }

    // The game's patch server address has no port, so this one takes FTP's own port 21.
    public static LocalServer Ftp()
    {
        return new LocalServer(21, "ftp://127.0.0.1", "pyftpdlib", "-i", "127.0.0.1", "-p", "21", "-d");
    }

    private LocalServer(int port, string url, string module, params string[] args)
    {
        Url = url;
        ProcessStartInfo start = new ProcessStartInfo(Python) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true };
        start.ArgumentList.Add("-u");
        start.ArgumentList.Add("-m");
        start.ArgumentList.Add(module);
        foreach (string arg in args)
            start.ArgumentList.Add(arg);
        start.ArgumentList.Add(Root);
        m_process = Process.Start(start);
        m_process.ErrorDataReceived += (sender, e) => Keep(e.Data);
        m_process.OutputDataReceived += (sender, e) => Keep(e.Data);
        m_process.BeginErrorReadLine();
        m_process.BeginOutputReadLine();
        for (int i = 0; ; i++)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    client.Connect(IPAddress.Loopback, port);
                    return;
                }
            }
            catch (SocketException)
            {
                if (i >= 100 || m_process.HasExited)
                {
                    Dispose();
                    throw new InvalidOperationException(module + " did not start on port " + port + ":\n" + string.Join("\n", Log()));
                }
                Thread.Sleep(100);
            }
        }
    }

    private void Keep(string line)
    {
        if (line != null)
            lock (m_log)
                m_log.Add(line);
    }

    public List<string> Log()
    {
        lock (m_log)
            return new List<string>(m_log);
    }

    /// <summary>How many logged requests name the path.</summary>
    public int Requests(string path)
    {
        return Log().FindAll(line => line.Contains(path)).Count;
    }

    public void Dispose()
    {
        if (!m_process.HasExited)
            m_process.Kill();
        m_process.WaitForExit();
        m_process.Dispose();
        Directory.Delete(Root, true);
    }
}
