// Stand-in for the game-API server's players: accounts, sessions and what they own, kept as JSON
// in the state folder so purchases survive a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;

namespace CrosswordServer
{
    class Balance { public int season_pass; }

    class PlayerData { public string player_id; public Balance balance = new Balance(); public int puzzles_update_time; }

    class PlayerContext
    {
        public PlayerData player = new PlayerData();
        public string subscription;
        public List<string> puzzles = new List<string>();
        public List<string> seasons = new List<string>();
        public List<string> freeseasons = new List<string>();
        public List<string> parent_categories = new List<string>();
        public List<string> parent_titles = new List<string>();
        public List<string> parent_seasons = new List<string>();
        public string social_id;
    }

    class Account { public PlayerContext context = new PlayerContext(); public string login_token, social_platform; }

    class PlayerState
    {
        public Dictionary<string, Account> players = new Dictionary<string, Account>();
        public Dictionary<string, string> sessions = new Dictionary<string, string>();
    }

    class LoginRequest { public string player_id, login_token, old_player_id, old_login_token; public bool new_player; }

    class PuzzleRequest { public string puzzle_id; }

    class PurchaseSeasonRequest { public string purchasing_season; }

    class LinkSocialRequest { public string login_token, social_platform, social_id; public bool force_link; }

    class Players
    {
        public const string SessionCookie = "sid";

        readonly ServerData data;
        readonly string file;
        readonly PlayerState state;

        public Players(ServerData data, string stateDir)
        {
            this.data = data;
            Directory.CreateDirectory(stateDir);
            file = Path.Combine(stateDir, "players.json");
            state = File.Exists(file) ? JsonSerializer.Deserialize<PlayerState>(File.ReadAllText(file), ServerData.Json) : new PlayerState();
        }

        static int Now() => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        // Serialized at once, while the state lock is held.
        public static IResult Ok(object value, int status = 200) => Results.Content(JsonSerializer.Serialize(value, ServerData.Json), "application/json", null, status);

        public static IResult Fail(int status, string error) => Ok(new { success = false, error }, status);

        void Save()
        {
            File.WriteAllText(file + ".tmp", JsonSerializer.Serialize(state, ServerData.Json));
            File.Move(file + ".tmp", file, true);
        }

        static void Add(List<string> list, string id)
        {
            if (!string.IsNullOrEmpty(id) && !list.Contains(id))
            {
                list.Add(id);
            }
        }

        static void Own(PlayerContext p, string categoryId, string titleId, string seasonId)
        {
            Add(p.parent_categories, categoryId);
            Add(p.parent_titles, titleId);
            Add(p.parent_seasons, seasonId);
        }

        public Account BySession(string token)
        {
            lock (state)
            {
                return token != null && state.sessions.TryGetValue(token, out var id) && state.players.TryGetValue(id, out var a) ? a : null;
            }
        }

        Account NewAccount()
        {
            var a = new Account { login_token = Guid.NewGuid().ToString("N") };
            var p = a.context;
            do
            {
                p.player.player_id = Random.Shared.Next(10000000, 100000000).ToString();
            } while (state.players.ContainsKey(p.player.player_id));
            p.player.balance.season_pass = data.NewPlayer.season_pass;
            p.player.puzzles_update_time = Now();
            foreach (var season in data.NewPlayer.freeseasons.Select(data.GetSeason).Where(s => s != null))
            {
                Add(p.freeseasons, season.SeasonID);
                Add(p.seasons, season.SeasonID);
                Own(p, season.CategoryID, season.SubCategoryID, season.SeasonID);
            }
            state.players[p.player.player_id] = a;
            return a;
        }

        // New player when none is named or the named one is unknown here; a wrong token is refused.
        public IResult Login(LoginRequest req, HttpContext http)
        {
            lock (state)
            {
                Account a = null;
                if (!req.new_player && !string.IsNullOrEmpty(req.player_id) && state.players.TryGetValue(req.player_id, out a) && a.login_token != req.login_token)
                {
                    return Fail(403, "wrong login token");
                }
                a ??= NewAccount();
                if (!string.IsNullOrEmpty(req.old_player_id) && req.old_player_id != a.context.player.player_id
                    && state.players.TryGetValue(req.old_player_id, out var old) && old.login_token == req.old_login_token
                    && !string.IsNullOrEmpty(old.context.subscription))
                {
                    a.context.subscription = old.context.subscription;
                    old.context.subscription = null;
                }
                var session = Guid.NewGuid().ToString("N");
                state.sessions[session] = a.context.player.player_id;
                Save();
                http.Response.Cookies.Append(SessionCookie, session, new CookieOptions { Path = "/", HttpOnly = true });
                return Ok(new { player = a.context.player, login_token = a.login_token });
            }
        }

        public IResult GetPlayerData(Account a)
        {
            lock (state)
            {
                return Ok(a.context);
            }
        }

        IResult Unlock(Account a, Episode e)
        {
            var p = a.context;
            Add(p.puzzles, e.PuzzleID);
            Own(p, e.CategoryID, e.SubCategoryID, e.SeasonID);
            p.player.puzzles_update_time = Now();
            Save();
            return Ok(new { success = true, puzzle_id = e.PuzzleID, category_id = e.CategoryID, subcategory_id = e.SubCategoryID, season_id = e.SeasonID, p.player.puzzles_update_time });
        }

        // Today's puzzles and the first-time puzzle only.
        public IResult UnlockToday(Account a, PuzzleRequest req)
        {
            lock (state)
            {
                var e = data.GetEpisode(req.puzzle_id);
                if (e == null)
                {
                    return Fail(404, "unknown puzzle");
                }
                if (!data.Today.puzzles.Contains(e.PuzzleID) && data.RemoteConfig().firstTimePuzzle != e.PuzzleID)
                {
                    return Fail(403, "not one of today's puzzles");
                }
                return Unlock(a, e);
            }
        }

        public IResult SubscriberUnlockEpisode(Account a, PuzzleRequest req)
        {
            lock (state)
            {
                var e = data.GetEpisode(req.puzzle_id);
                if (e == null)
                {
                    return Fail(404, "unknown puzzle");
                }
                if (string.IsNullOrEmpty(a.context.subscription))
                {
                    return Fail(403, "not subscribed");
                }
                return Unlock(a, e);
            }
        }

        public IResult PurchaseSeason(Account a, PurchaseSeasonRequest req)
        {
            lock (state)
            {
                var season = data.GetSeason(req.purchasing_season);
                if (season == null)
                {
                    return Fail(404, "unknown season");
                }
                var p = a.context;
                if (!p.seasons.Contains(season.SeasonID))
                {
                    if (p.player.balance.season_pass <= 0)
                    {
                        return Fail(402, "no season pass");
                    }
                    p.player.balance.season_pass--;
                    p.seasons.Add(season.SeasonID);
                    Own(p, season.CategoryID, season.SubCategoryID, season.SeasonID);
                    p.player.puzzles_update_time = Now();
                    Save();
                }
                return Ok(new { success = true, p.player.balance.season_pass, purchased_season = season.SeasonID, p.player.puzzles_update_time });
            }
        }

        // Subscribe and PurchaseSeasonPass: the store stand-in answers every receipt unpaid.
        public static IResult Unpaid() => Fail(402, "receipt not paid");

        public IResult LinkSocial(Account a, LinkSocialRequest req)
        {
            lock (state)
            {
                if (!string.IsNullOrEmpty(req.login_token) && req.login_token != a.login_token)
                {
                    return Fail(403, "wrong login token");
                }
                if (string.IsNullOrEmpty(req.social_id))
                {
                    return Fail(400, "no social id");
                }
                var other = FindSocial(req.social_platform, req.social_id);
                if (other != null && other != a)
                {
                    if (!req.force_link)
                    {
                        return Fail(409, "social id linked to another player");
                    }
                    other.context.social_id = null;
                    other.social_platform = null;
                }
                a.context.social_id = req.social_id;
                a.social_platform = req.social_platform;
                Save();
                return Ok(new { success = true, social_id = req.social_id });
            }
        }

        Account FindSocial(string platform, string socialId) =>
            state.players.Values.FirstOrDefault(x => x.context.social_id == socialId && (string.IsNullOrEmpty(platform) || x.social_platform == platform));

        // Empty answer when no player has this social id (the game then links its current player).
        public IResult GetLoginInfoBySocial(string platform, string socialId)
        {
            lock (state)
            {
                var a = string.IsNullOrEmpty(socialId) ? null : FindSocial(platform, socialId);
                return a == null ? Ok(new { login_token = "" }) : Ok(new { player = a.context.player, login_token = a.login_token });
            }
        }
    }
}
