// Stand-in for the game's CMS server data: catalog, today's puzzles, remote config and new-player
// grants, read from the Data folder (relative "files/..." links become this server's URLs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace CrosswordServer
{
    class Category { public string CategoryID, CategoryName; }

    class Title { public string CategoryID, SubCategoryID, SubCategoryName, Backgroundimg, icon_img; public int season_count; }

    class Season { public string CategoryID, SubCategoryID, SeasonID, Season_Name, Season_img, Sequence; public int Episode_count; }

    class Episode { public string CategoryID, SubCategoryID, SeasonID, Sequence, PuzzleID, Name, filename, description, Backgroundimg; }

    class Catalog
    {
        public List<Category> categories = new List<Category>();
        public List<Title> titles = new List<Title>();
        public List<Season> seasons = new List<Season>();
        public List<Episode> episodes = new List<Episode>();
        public List<string> latestCompletedSeasons = new List<string>();
    }

    class TodayData { public List<string> puzzles = new List<string>(); public string refreshTimeUtc = "00:00:00"; }

    class NewPlayerData { public int season_pass; public List<string> freeseasons = new List<string>(); }

    class RemoteConfig
    {
        public string configversion, cmsserver, gameserver, firstTimeCategory, firstTimeTitle, firstTimeSeason, firstTimePuzzle, privacyTextUrl, termsTextUrl;
        public bool maintenance;
    }

    class ServerData
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNamingPolicy = null,
            DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull,
            Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        readonly string dir;
        public readonly string BaseUrl;
        public readonly Catalog Catalog;
        public readonly TodayData Today;
        public readonly NewPlayerData NewPlayer;

        public ServerData(string dataDir, string baseUrl)
        {
            dir = dataDir;
            BaseUrl = baseUrl;
            Catalog = Read<Catalog>("catalog.json");
            Today = Read<TodayData>("today.json");
            NewPlayer = Read<NewPlayerData>("newplayer.json");
            foreach (var t in Catalog.titles)
            {
                t.Backgroundimg = Url(t.Backgroundimg);
                t.icon_img = Url(t.icon_img);
                t.season_count = Catalog.seasons.Count(s => s.SubCategoryID == t.SubCategoryID);
            }
            foreach (var s in Catalog.seasons)
            {
                s.Season_img = Url(s.Season_img);
                s.Episode_count = Catalog.episodes.Count(e => e.SeasonID == s.SeasonID);
            }
            foreach (var e in Catalog.episodes)
            {
                e.filename = Url(e.filename);
                e.Backgroundimg = Url(e.Backgroundimg);
            }
        }

        T Read<T>(string name) => JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(dir, name)), Json);

        string Url(string path) => string.IsNullOrEmpty(path) || path.Contains("://") ? path : BaseUrl + "/" + path;

        // Read on every request so the maintenance flag can be flipped while the server runs.
        public RemoteConfig RemoteConfig()
        {
            var config = Read<RemoteConfig>("remoteconfig.json");
            config.cmsserver = BaseUrl;
            config.gameserver = BaseUrl;
            config.privacyTextUrl = Url(config.privacyTextUrl);
            config.termsTextUrl = Url(config.termsTextUrl);
            return config;
        }

        public Season GetSeason(string id) => Catalog.seasons.Find(s => s.SeasonID == id);

        public Episode GetEpisode(string id) => Catalog.episodes.Find(e => e.PuzzleID == id);

        public List<Episode> TodayPuzzles() => Today.puzzles.Select(GetEpisode).Where(e => e != null).ToList();

        // Next occurrence of the daily refresh time, in UTC, as the game parses it.
        public string NextRefreshTime()
        {
            var now = DateTime.UtcNow;
            var next = now.Date + TimeSpan.Parse(Today.refreshTimeUtc);
            if (next <= now)
            {
                next = next.AddDays(1);
            }
            return next.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
