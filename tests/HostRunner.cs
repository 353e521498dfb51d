using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using CrosswordServer;

/// <summary>
/// Runs the game as a person would: the game server stand-in in-process on a free 127.0.0.1 port
/// (its own copy of the server data, a temp state folder) and the host as a separate process
/// (`dotnet Host.dll`) on a fresh device data folder, fed typed commands.
/// Each Run is one host session on the same data folder (so a second Run is a restart);
/// StopServer / StartServer restart the server on the same state folder.
/// </summary>
public sealed class HostRunner : IDisposable
{
    const int TimeoutMs = 120000;
    readonly string root;
    ServerApp server;

    public int Port { get; }
    public string ServerUrl => "http://127.0.0.1:" + Port;
    /// <summary>The server's data (catalog.json, remoteconfig.json ...): a copy this runner may edit.</summary>
    public string ServerDataDir { get; }
    public string ServerStateDir { get; }
    /// <summary>The device's data folder (PlayerPrefs, persistentDataPath).</summary>
    public string DataDir { get; }
    /// <summary>The sign-in stand-in's user (CROSSWORD_FB_USER) for the next Run; null for none.</summary>
    public string FacebookUser { get; set; }
    /// <summary>The stderr (logs) of the last Run.</summary>
    public string Log { get; private set; } = "";

    public HostRunner()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        root = Directory.CreateTempSubdirectory("host-test").FullName;
        ServerDataDir = Path.Combine(root, "server-data");
        ServerStateDir = Directory.CreateDirectory(Path.Combine(root, "server-state")).FullName;
        DataDir = Directory.CreateDirectory(Path.Combine(root, "device")).FullName;
        string source = Path.Combine(AppContext.BaseDirectory, "Data");
        foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
        {
            string target = Path.Combine(ServerDataDir, Path.GetRelativePath(source, file));
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(file, target);
        }
        StartServer();
    }

    public void StartServer()
    {
        server ??= ServerApp.Start(Port, ServerDataDir, ServerStateDir);
    }

    public void StopServer()
    {
        server?.Dispose();
        server = null;
    }

    /// <summary>
    /// One host session: each string step is a typed command; an Action step runs here once the
    /// host has done every command before it (the runner sends a `screen` first to know that; its
    /// output is part of the result). Ends with EOF (quit). Returns the host's stdout.
    /// </summary>
    public string Run(params object[] steps)
    {
        var info = new ProcessStartInfo("dotnet")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false,
        };
        info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
        info.Environment["CROSSWORD_DATA_DIR"] = DataDir;
        info.Environment["CROSSWORD_SERVER"] = ServerUrl;
        info.Environment.Remove("CROSSWORD_FB_USER");
        if (FacebookUser != null)
        {
            info.Environment["CROSSWORD_FB_USER"] = FacebookUser;
        }
        var output = new StringBuilder();
        var log = new StringBuilder();
        int screens = 0;
        using var host = Process.Start(info);
        host.OutputDataReceived += (s, e) =>
        {
            if (e.Data == null) return;
            lock (output)
            {
                output.AppendLine(e.Data);
                if (e.Data.StartsWith("=== screen")) screens++;
            }
        };
        host.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (log) log.AppendLine(e.Data); };
        host.BeginOutputReadLine();
        host.BeginErrorReadLine();
        try
        {
            int expected = 0;
            foreach (object step in steps)
            {
                if (step is Action action)
                {
                    host.StandardInput.WriteLine("screen");
                    expected++;
                    var clock = Stopwatch.StartNew();
                    while (Volatile.Read(ref screens) < expected)
                    {
                        if (clock.ElapsedMilliseconds > TimeoutMs || host.HasExited) throw new TimeoutException("host did not get to the step\n" + output);
                        Thread.Sleep(20);
                    }
                    action();
                    continue;
                }
                host.StandardInput.WriteLine((string)step);
                if (((string)step).Trim() == "screen") expected++;
            }
            host.StandardInput.Close();
            if (!host.WaitForExit(TimeoutMs))
            {
                host.Kill(true);
                throw new TimeoutException("host did not quit\n" + output);
            }
            host.WaitForExit();
        }
        finally
        {
            lock (log) Log = log.ToString();
        }
        lock (output) return output.ToString();
    }

    /// <summary>Each `screen` of an output, in order.</summary>
    public static string[] Screens(string output) => output.Split("=== screen").Skip(1).ToArray();

    /// <summary>The last `screen` of an output.</summary>
    public static string LastScreen(string output)
    {
        int at = output.LastIndexOf("=== screen", StringComparison.Ordinal);
        return at < 0 ? "" : output.Substring(at);
    }

    public void Dispose()
    {
        StopServer();
        Directory.Delete(root, true);
    }
}
