// Stand-in for the game's remote-config, CMS and game-API servers: one HTTP server on 127.0.0.1
// serving every route the game calls, plus the puzzle XMLs and images under /files.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace CrosswordServer
{
    public sealed class ServerApp : IDisposable, IAsyncDisposable
    {
        readonly WebApplication app;

        ServerApp(WebApplication app)
        {
            this.app = app;
        }

        public static ServerApp Start(int port, string dataDir, string stateDir)
        {
            dataDir = Path.GetFullPath(dataDir);
            var data = new ServerData(dataDir, "http://127.0.0.1:" + port);
            var players = new Players(data, stateDir);

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = dataDir });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port));
            var app = builder.Build();
            app.UseHttpMethodOverride();
            // Sends Last-Modified and answers If-Modified-Since with 304.
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(dataDir, "files")), RequestPath = "/files" });

            var catalog = data.Catalog;
            app.MapGet("/api/remoteconfig/prod-0-0-0", () => Ok(data.RemoteConfig()));
            app.MapGet("/api/connection_check", () => Ok(new { success = "true" }));
            app.MapGet("/api/get_category_list", () => Ok(new { success = "true", Data = catalog.categories }));
            app.MapGet("/api/get_subcategory_list", (string CategoryID) =>
                Ok(new { success = "true", Data = catalog.titles.Where(t => t.CategoryID == CategoryID) }));
            app.MapGet("/api/get_season_list", (string SubCategoryID) =>
                Ok(new { success = "true", Data = catalog.seasons.Where(s => s.SubCategoryID == SubCategoryID) }));
            app.MapGet("/api/get_episode_list", (string SeasonID) =>
                Ok(new { success = "true", Data = catalog.episodes.Where(e => e.SeasonID == SeasonID) }));
            app.MapGet("/api/get_today_puzzles", () =>
                Ok(new { success = "true", puzzles = data.TodayPuzzles(), refreshTime = data.NextRefreshTime() }));
            app.MapGet("/api/latest_completed_season", (string ownedseasons) =>
            {
                var owned = (ownedseasons ?? "").Split(',');
                return Ok(new { success = "true", Data = catalog.latestCompletedSeasons.Where(id => !owned.Contains(id)).Select(data.GetSeason).Where(s => s != null) });
            });

            app.MapPost("/api/Login", async Task<IResult> (HttpContext c) => players.Login(await Body<LoginRequest>(c), c));
            app.MapGet("/api/GetServerTime", () => Ok(new { game_time = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() }));
            app.MapGet("/api/GetLoginInfoBySocial", (string platform, string social_id) => players.GetLoginInfoBySocial(platform, social_id));

            // The secured routes need the session cookie that Login sets.
            var secured = app.MapGroup("/api/secured").AddEndpointFilter(async (f, next) =>
            {
                var account = players.BySession(f.HttpContext.Request.Cookies[Players.SessionCookie]);
                if (account == null)
                {
                    return Players.Fail(401, "not logged in");
                }
                f.HttpContext.Items[typeof(Account)] = account;
                return await next(f);
            });
            secured.MapGet("/GetPlayerData", (HttpContext c) => players.GetPlayerData(Acc(c)));
            secured.MapPost("/UnlockToday", async Task<IResult> (HttpContext c) => players.UnlockToday(Acc(c), await Body<PuzzleRequest>(c)));
            secured.MapPost("/SubscriberUnlockEpisode", async Task<IResult> (HttpContext c) => players.SubscriberUnlockEpisode(Acc(c), await Body<PuzzleRequest>(c)));
            secured.MapPost("/PurchaseSeason", async Task<IResult> (HttpContext c) => players.PurchaseSeason(Acc(c), await Body<PurchaseSeasonRequest>(c)));
            secured.MapPost("/PurchaseSeasonPass", () => Players.Unpaid());
            secured.MapPost("/Subscribe", () => Players.Unpaid());
            secured.MapPost("/LinkSocial", async Task<IResult> (HttpContext c) => players.LinkSocial(Acc(c), await Body<LinkSocialRequest>(c)));

            app.StartAsync().GetAwaiter().GetResult();
            return new ServerApp(app);
        }

        static IResult Ok(object value) => Players.Ok(value);

        static Account Acc(HttpContext c) => (Account)c.Items[typeof(Account)];

        // The game posts JsonUtility.ToJson of its request object; an empty body reads as defaults.
        static async Task<T> Body<T>(HttpContext c) where T : new()
        {
            var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? new T() : JsonSerializer.Deserialize<T>(text, ServerData.Json) ?? new T();
        }

        public void WaitForShutdown() => app.WaitForShutdown();

        public void Dispose() => DisposeAsync().AsTask().GetAwaiter().GetResult();

        public async ValueTask DisposeAsync()
        {
            await app.StopAsync();
            await app.DisposeAsync();
        }
    }
}
