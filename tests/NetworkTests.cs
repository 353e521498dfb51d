/*
 * Checks the request layer against FakeServer instances. Their reply functions decide status,
 * headers and body per request, and their request logs show what reached the server. Each request
 * is awaited by pumping engine frames with Until, so callbacks, retries and probes all run on
 * engine frames. Tests change captured locals such as status, reply, maintenance and body between
 * sends to steer the next answer. Online state, cookies, retry and maintenance are read from
 * RequestManager.Instance, and download caching from CacheDownloadService and the persistent data
 * folder.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using CrosswordHost;
using Xunit;

// BaseAPI + RequestManager (parsing, errors, cookies, auto-retry, online state, maintenance) and
// CacheDownloadService, against FakeServers that fail or answer 304 on demand.
[Collection("Engine")]
public class NetworkTests : EngineTest
{
    [Fact]
    public void ResponsesAreParsedAndFailuresCarryTheirError()
    {
        int status = 200;
        string body = "";
        // The reply reads the captured status and body when each request arrives, so Get can
        // change them before every send.
        Fake((s, r) => FakeServer.Status(r, status, body));
        // Sends one category-list request, waits until it is Done and asserts the callback ran
        // exactly once, whether the answer succeeded, failed with a status or could not be parsed.
        APIGetCategoryList Get(int code, string text)
        {
            (status, body) = (code, text);
            int calls = 0;
            var request = new APIGetCategoryList();
            request.Send(() => calls++);
            Assert.True(Until(() => request.Done));
            Assert.Equal(1, calls);
            return request;
        }

        var ok = Get(200, "{\"success\":\"true\",\"Data\":[{\"CategoryID\":\"c1\",\"CategoryName\":\"Garden Tales\"}]}");
        Assert.True(ok.Success);
        Assert.Equal("Garden Tales", ok.Response.Data.Single().CategoryName);
        // A 500 with a body fails, and its error carries both the status code and the body text.
        var refused = Get(500, "server says no");
        Assert.False(refused.Success);
        Assert.Contains("500", refused.Error);
        Assert.Contains("server says no", refused.Error);
        Assert.StartsWith("Parsing Error", Get(200, "not json").Error);
        // An empty 200 body also counts as a failure.
        Assert.False(Get(200, "").Success);
    }

    [Fact]
    public void EachServerGetsBackOnlyItsOwnCookie()
    {
        // Each fake server sets its own session cookie on every answer.
        FakeServer Server(string sid) => Fake((s, r) =>
        {
            r.Headers.Add("Set-Cookie", "sid=" + sid + "; Path=/");
            return "{}";
        });
        FakeServer cms = Server("cms"), game = Server("game");
        GameConfig.CMSServer = cms.Url;
        GameConfig.GameAPIServer = game.Url;
        // There are two rounds across both servers. The first request to each carries no cookie
        // and the second carries only that server's own, so one host's cookie never goes to the
        // other.
        Send(new APIConnectionCheck());
        Send(new APIGetServerTime());
        Send(new APIConnectionCheck());
        Send(new APIGetServerTime());
        Assert.Equal(new[] { null, "sid=cms" }, cms.Requests("/api/connection_check").Select(s => s.Cookie));
        Assert.Equal(new[] { null, "sid=game" }, game.Requests("/api/GetServerTime").Select(s => s.Cookie));
    }

    [Fact]
    public void AutoRetryResendsUntilSuccessAndThenCallsBackOnce()
    {
        int answers = 0;
        // The first two answers are 503 and the third succeeds, so three requests reach the
        // server.
        var server = Fake((s, r) => ++answers < 3 ? FakeServer.Status(r, 503, "busy") : "{\"game_time\":1}");
        var request = new APIGetServerTime();
        int calls = 0;
        request.AutoRetry(() => calls++);
        Assert.True(Until(() => calls == 1));
        // 0.6 seconds covers three of EngineTest's 0.2-second retry intervals, so a second
        // callback or a fourth request would show if retrying had gone on.
        EngineHost.RunFor(0.6f);
        Assert.Equal((1, 3), (calls, server.Requests("/api/GetServerTime").Count));
        Assert.False(RequestManager.Instance.HasRequests);
    }

    [Fact]
    public void OnlineStateFlipsOnlyWhenAServerGivesDataOrNothingAndIsProbedBack()
    {
        string reply = "{}";
        // An empty reply string gives a bodiless 503, "busy" gives a 500 with a body, and anything
        // else gives a 200 with that text.
        Fake((s, r) => reply == "" ? FakeServer.Status(r, 503) : reply == "busy" ? FakeServer.Status(r, 500, "busy") : reply);
        var manager = RequestManager.Instance;
        int events = 0;
        manager.OnNetworkStatusChanged += () => events++;
        bool Online(string answer, BaseAPI request)
        {
            reply = answer;
            Send(request);
            return manager.IsOnline;
        }

        Assert.False(manager.IsOnline); // nothing heard yet
        Assert.True(Online("{}", new APIConnectionCheck()));
        Assert.True(Online("{}", new APIConnectionCheck()));
        Assert.True(Online("busy", new APIConnectionCheck())); // an error with a body: the server answered
        Assert.True(Online("", new APIGetRemoteConfig())); // remote config never counts
        // events counts only changes. It fires once for offline to online, and not again while a
        // body-carrying error and a failed remote config keep the state online.
        Assert.Equal(1, events);
        // A bodiless failure of a counted request flips the state to offline and fires the second
        // event.
        Assert.False(Online("", new APIConnectionCheck()));
        Assert.Equal(2, events);
        reply = "{}";
        // The test sends nothing here. RequestManager's own probe of the offline server sees the
        // healthy reply and restores the online state.
        Assert.True(Until(() => manager.IsOnline, 3)); // the offline server is probed
        Assert.Equal(3, events);
    }

    [Fact]
    public void MaintenanceKeepsRequestsOffTheServersExceptTheConfigAndGhosts()
    {
        // The blocked request marks the CMS server offline; RequestManager's probe of it waits this
        // long, so every connection check the server sees is one this test sent.
        GameConfig.AutoRetryInterval = 600;
        bool maintenance = true;
        // The remote config answer carries the maintenance flag that the finally block turns off.
        // Every other path answers an empty JSON object.
        var server = Fake((s, r) => s.Path.StartsWith("/api/remoteconfig") ? "{\"maintenance\":" + (maintenance ? "true" : "false") + "}" : "{}");
        // The root stays inactive while the AlertPanel's fields are filled through Kit, so the
        // panel's enable-time code finds its text, close button and progress object already wired.
        var root = new GameObject("UI");
        root.SetActive(false);
        var alert = Kit.Add<AlertPanel>("Alert", root.transform, false);
        Kit.Set(alert, "alertText", Kit.Add<Text>("Text", alert.transform));
        Kit.Set(alert, "closeButtonObject", Kit.Obj("Close", alert.transform));
        Kit.Set(alert, "progressObject", Kit.Obj("Progress", alert.transform));
        root.AddComponent<UIManagerScript>().alertPanel = alert;
        root.SetActive(true);
        try
        {
            Run(RemoteConfigService.Instance.FetchConfig());
            Assert.True(alert.gameObject.activeSelf);
            Assert.StartsWith("Our server is down for maintenance", alert.AlertText.text);
            // During maintenance the connection check fails without reaching the server, as the
            // empty request log confirms.
            Assert.False(Send(new APIConnectionCheck()).Success);
            Assert.Empty(server.Requests("/api/connection_check"));
            // The InfinityGhost preference lets a request through maintenance. It is reset right
            // after so the following sends are blocked again.
            PlayerPrefs.SetInt("InfinityGhost", 1);
            Assert.True(Send(new APIConnectionCheck()).Success);
            PlayerPrefs.SetInt("InfinityGhost", 0);
        }
        finally
        {
            // Maintenance is turned off and fetched again even if an assertion failed, so the
            // maintenance state does not outlive the test.
            maintenance = false;
            Run(RemoteConfigService.Instance.FetchConfig());
        }
        Assert.True(Send(new APIConnectionCheck()).Success);
        // Two checks reached the server, the ghost one and the one after maintenance, and the
        // config was fetched twice.
        Assert.Equal(2, server.Requests("/api/connection_check").Count);
        Assert.Equal(2, server.Requests("/api/remoteconfig/prod-0-0-0").Count);
    }

    [Fact]
    public void DownloadsAreCachedRevalidatedWith304AndServedFromCacheOffline()
    {
        string body = "first", modified = "Wed, 01 Jan 2025 00:00:00 GMT";
        var server = Fake((s, r) =>
        {
            // The server answers 304 when If-Modified-Since equals the current modified value.
            // Otherwise it sends the body with that value as Last-Modified.
            if (s.IfModifiedSince == modified) return FakeServer.Status(r, 304);
            r.Headers.Add("Last-Modified", modified);
            return body;
        });
        string url = server.Url + "/files/a.txt";
        string Download()
        {
            var result = new CacheDownloadService.DownloadResult();
            Run(CacheDownloadService.Download(url, result));
            return result.www.text;
        }

        Assert.Equal("first", Download());
        Assert.Equal("first", Download()); // fresh cache: not asked
        Assert.Single(server.Requests("/files/a.txt"));
        // A zero cache lifetime makes every later download revalidate, sending the stored
        // Last-Modified as If-Modified-Since.
        GameConfig.CacheLifeTime = 0;
        body = "second";
        Assert.Equal("first", Download()); // 304
        Assert.Equal(modified, server.Requests("/files/a.txt").Last().IfModifiedSince);
        // The new modified value no longer matches the stored one, so the server sends the new
        // body.
        modified = "Thu, 02 Jan 2025 00:00:00 GMT";
        Assert.Equal("second", Download());
        // The newer download replaces the cached file rather than adding a second one.
        Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "CachedDownload")));
        server.Dispose(); // offline
        // With the server closed, the request fails and the last cached body is returned.
        Assert.Equal("second", Download());
    }
}
