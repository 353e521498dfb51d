/*
 * Provides the shared test plumbing. EngineTest resets the engine and data folder for each test,
 * points GameConfig at servers the test starts, and pumps engine frames until conditions hold. Its
 * Dispose closes those servers and writes GameConfig's saved static fields back. FakeServer is a
 * small HttpListener server whose reply function chooses each answer, and it logs the path, Cookie
 * and If-Modified-Since of every request. Parallel runs are disabled for the assembly, since
 * engine state and GameConfig are process-wide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using CrosswordServer;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the service and network tests: each test runs on a fresh device (engine reset, empty
/// data folder, a localization table) with GameConfig's servers pointed at the test's own server,
/// and GameConfig restored afterwards, since the game's singletons live for the whole process.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// Constants and readonly fields are excluded. The remaining static fields are snapshotted per
    /// test and written back in Dispose.
    /// </summary>
    static readonly FieldInfo[] config = typeof(GameConfig).GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral && !f.IsInitOnly).ToArray();
    /// <summary>
    /// Field initializers run before the constructor body, so this snapshot holds the values from
    /// before AutoRetryInterval is changed.
    /// </summary>
    readonly object[] saved = config.Select(f => f.GetValue(null)).ToArray();
    readonly List<IDisposable> servers = new List<IDisposable>();

    protected EngineTest()
    {
        NewDevice();
        // A short retry interval keeps retry and probe tests within Until's timeouts. Tests may
        // set it again.
        GameConfig.AutoRetryInterval = 0.2f;
    }

    protected static void NewDevice()
    {
        EngineHost.Reset();
        // Each test gets a new temporary folder, so files written by an earlier test are not seen.
        EngineHost.DataPath = Directory.CreateTempSubdirectory("services").FullName;
        var localization = new GameObject("Localization");
        // The object is inactive while the empty CSV asset is assigned, so the parser's
        // enable-time code finds it set.
        localization.SetActive(false);
        localization.AddComponent<CSVParserScript>().csvFile = new TextAsset("");
        localization.SetActive(true);
    }

    /// <summary>
    /// All three server settings share one URL, so a single fake or game server answers every
    /// request.
    /// </summary>
    protected static void UseServer(string url) => GameConfig.remoteConfigServer = GameConfig.CMSServer = GameConfig.GameAPIServer = url;

    public static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read before the listener releases it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    protected string StartGameServer()
    {
        int port = FreePort();
        // The game server reads its data from the build output's Data folder and keeps its state
        // in a new temporary folder.
        servers.Add(ServerApp.Start(port, Path.Combine(AppContext.BaseDirectory, "Data"), Directory.CreateTempSubdirectory("services-state").FullName));
        UseServer("http://127.0.0.1:" + port);
        return GameConfig.CMSServer;
    }

    protected FakeServer Fake(Func<Seen, HttpListenerResponse, string> reply)
    {
        var server = new FakeServer(reply);
        servers.Add(server);
        UseServer(server.Url);
        return server;
    }

    /// <summary>
    /// The default wait is ten seconds. Callers assert the result.
    /// </summary>
    protected static bool Until(Func<bool> condition, float seconds = 10) => EngineHost.RunUntil(condition, seconds);

    protected static void Run(IEnumerator routine)
    {
        bool done = false;
        // RequestManager's instance hosts the coroutine. Then sets the flag only after the
        // routine, including its nested yields, has finished.
        RequestManager.Instance.StartCoroutine(Then(routine, () => done = true));
        Assert.True(Until(() => done), "coroutine did not finish");
    }

    static IEnumerator Then(IEnumerator routine, Action done)
    {
        yield return routine;
        done();
    }

    protected static T Send<T>(T request) where T : BaseAPI
    {
        request.Send();
        Assert.True(Until(() => request.Done), "no answer");
        return request;
    }

    /// <summary>
    /// A new player of the test's server, logged in through the game's API classes (the session
    /// cookie stays with RequestManager) and made PlayerService's player.
    /// </summary>
    protected static PlayerContext ServerPlayer()
    {
        Assert.True(Send(new APILogin(null, null, null, null)).Success);
        PlayerContext player = Send(new APIGetPlayerData()).Response;
        typeof(PlayerService).GetProperty("Player").SetValue(PlayerService.Instance, player);
        return player;
    }

    public void Dispose()
    {
        // Teardown runs in reverse: engine first, then the servers this test started, then
        // GameConfig's saved values.
        EngineHost.Reset();
        foreach (IDisposable server in servers)
        {
            server.Dispose();
        }
        for (int i = 0; i < config.Length; i++)
        {
            config[i].SetValue(null, saved[i]);
        }
    }
}

/// <summary>
/// One logged request: its path and the raw Cookie and If-Modified-Since headers, each null when
/// absent.
/// </summary>
public record Seen(string Path, string Cookie, string IfModifiedSince);

/// <summary>
/// An HTTP server on a free 127.0.0.1 port answering what the test's reply function says (status
/// and headers set on the response, the body returned). Keeps every request seen.
/// </summary>
public sealed class FakeServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly Func<Seen, HttpListenerResponse, string> reply;
    readonly List<Seen> seen = new List<Seen>();

    /// <summary>
    /// The port is chosen once, when the server is constructed.
    /// </summary>
    public string Url { get; } = "http://127.0.0.1:" + EngineTest.FreePort();

    public FakeServer(Func<Seen, HttpListenerResponse, string> reply)
    {
        this.reply = reply;
        listener.Prefixes.Add(Url + "/");
        listener.Start();
        // Requests are served one at a time on a thread-pool loop, so reply functions run off the
        // engine thread.
        Task.Run(Serve);
    }

    public List<Seen> Requests(string path)
    {
        // The list is copied under the lock because the serving loop adds entries concurrently.
        lock (seen) return seen.Where(s => s.Path == path).ToList();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            // GetContextAsync throws once the listener is closed, and that ends the loop.
            try { context = await listener.GetContextAsync(); } catch { return; }
            var request = new Seen(context.Request.Url.AbsolutePath, context.Request.Headers["Cookie"], context.Request.Headers["If-Modified-Since"]);
            lock (seen) seen.Add(request);
            // The reply may set status and headers first. ContentLength64 is set before the output
            // stream is written.
            string body = reply(request, context.Response);
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes);
            context.Response.Close();
        }
    }

    /// <summary>
    /// Sets the status and passes the body through, so a reply can be written as one expression
    /// such as Status(r, 503).
    /// </summary>
    public static string Status(HttpListenerResponse response, int code, string body = "")
    {
        response.StatusCode = code;
        return body;
    }

    /// <summary>
    /// Closing the listener also ends the serving loop.
    /// </summary>
    public void Dispose() => listener.Close();
}
