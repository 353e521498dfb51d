/*
 * Exercises the game server in-process over HTTP. Each test starts ServerApp on a free loopback
 * port with the build output's Data folder and a new temporary state folder. It then sends JSON
 * through an HttpClient whose cookie container keeps the login cookie, so that later /api/secured
 * calls are accepted. Every call asserts the status code before parsing the body. The first test
 * disposes the server and starts a second one on the same port and state folder to show that
 * purchases survive a restart.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using CrosswordServer;
using Xunit;

// Rules of the game-server stand-in that the game relies on.
public class GameServerTests
{
    static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");

    /// <summary>
    /// Binding to port 0 lets the OS pick an unused port, which is read back and released so the
    /// server can bind it.
    /// </summary>
    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Each client has its own cookie container, so a client made for a restarted server has no
    /// login and must call /api/Login again.
    /// </summary>
    static HttpClient Client(int port) =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri("http://127.0.0.1:" + port) };

    /// <summary>
    /// A null body sends a GET and any other body sends a JSON POST. The body is parsed as JSON
    /// even on error statuses, so refusals such as 402 must also answer with JSON.
    /// </summary>
    static async Task<JsonElement> Call(HttpClient client, string path, string body = null, HttpStatusCode expected = HttpStatusCode.OK)
    {
        var response = body == null ? await client.GetAsync(path) : await client.PostAsync(path, new StringContent(body, Encoding.UTF8, "application/json"));
        Assert.Equal(expected, response.StatusCode);
        return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
    }

    static string[] Ids(JsonElement list) => list.EnumerateArray().Select(e => e.GetString()).ToArray();

    [Fact]
    public async Task PurchaseSeasonSpendsAPassRefusesWithoutOneAndSurvivesARestart()
    {
        int port = FreePort();
        string state = Directory.CreateTempSubdirectory("server-state").FullName;
        string login;
        await using (ServerApp.Start(port, DataDir, state))
        using (var client = Client(port))
        {
            // Creates a player. The player_id and login_token are kept in login so the same player
            // can sign in after the restart.
            var player = await Call(client, "/api/Login", "{\"new_player\":true}");
            login = "{\"player_id\":\"" + player.GetProperty("player").GetProperty("player_id").GetString()
                + "\",\"login_token\":\"" + player.GetProperty("login_token").GetString() + "\"}";
            // The new player's one season pass pays for s3, which leaves a balance of 0, so the
            // next purchase is refused with 402.
            var bought = await Call(client, "/api/secured/PurchaseSeason", "{\"category_id\":\"c1\",\"subcategory_id\":\"t2\",\"purchasing_season\":\"s3\"}");
            Assert.Equal(0, bought.GetProperty("season_pass").GetInt32());
            Assert.Equal("s3", bought.GetProperty("purchased_season").GetString());
            await Call(client, "/api/secured/PurchaseSeason", "{\"category_id\":\"c2\",\"subcategory_id\":\"t3\",\"purchasing_season\":\"s4\"}", HttpStatusCode.PaymentRequired);
        }

        // The first server was disposed when its block ended, which frees the port for this one.
        await using (ServerApp.Start(port, DataDir, state))
        using (var client = Client(port))
        {
            await Call(client, "/api/Login", login);
            var context = await Call(client, "/api/secured/GetPlayerData");
            // Assert.Equal on arrays also checks order: s1, which the player already had, comes
            // before the bought s3.
            Assert.Equal(new[] { "s1", "s3" }, Ids(context.GetProperty("seasons")));
            Assert.Contains("t2", Ids(context.GetProperty("parent_titles")));
            Assert.Equal(0, context.GetProperty("player").GetProperty("balance").GetProperty("season_pass").GetInt32());
        }
    }

    [Fact]
    public async Task SecuredRoutesNeedTheLoginCookieAndUnpaidReceiptsAreRefused()
    {
        int port = FreePort();
        await using var server = ServerApp.Start(port, DataDir, Directory.CreateTempSubdirectory("server-state").FullName);
        using var client = Client(port);
        // Without the cookie from /api/Login the secured route answers 401.
        await Call(client, "/api/secured/GetPlayerData", null, HttpStatusCode.Unauthorized);
        await Call(client, "/api/Login", "{\"new_player\":true}");
        await Call(client, "/api/secured/Subscribe", "{\"platform\":\"android\",\"receipt\":\"r\"}", HttpStatusCode.PaymentRequired);
        await Call(client, "/api/secured/PurchaseSeasonPass", "{\"platform\":\"android\",\"receipt\":\"r\"}", HttpStatusCode.PaymentRequired);
        // A subscription refused for an unpaid receipt leaves no subscription property in the
        // player data.
        Assert.False((await Call(client, "/api/secured/GetPlayerData")).TryGetProperty("subscription", out _));
    }

    [Fact]
    public async Task FilesAnswerIfModifiedSinceWithNotModified()
    {
        int port = FreePort();
        await using var server = ServerApp.Start(port, DataDir, Directory.CreateTempSubdirectory("server-state").FullName);
        using var client = Client(port);
        var first = await client.GetAsync("/files/p1.xml");
        Assert.Equal(HttpStatusCode.OK, first.StatusCode);
        var request = new HttpRequestMessage(HttpMethod.Get, "/files/p1.xml");
        // The first response's Last-Modified value is echoed back, so the file is unchanged since
        // then and the server answers 304.
        request.Headers.IfModifiedSince = first.Content.Headers.LastModified;
        Assert.Equal(HttpStatusCode.NotModified, (await client.SendAsync(request)).StatusCode);
    }
}
