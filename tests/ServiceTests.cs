/*
 * Drives the game's services and their UI hooks against a local game server or a scripted
 * FakeServer, then asserts on the resulting state, the requests sent, or the calls the engine
 * records. Each fact starts a server, pumps the engine with Run, Until, RunFor or RunUntilIdle
 * until the asynchronous work settles, and inspects the outcome. Shared singletons such as
 * PuzzleCatalogService.Instance are reopened with AllowFreshLoading before they fetch.
 * EngineHost.Reset acts as an app restart, so a later check shows what a service rebuilds from its
 * local cache. The Engine collection keeps xUnit from running these facts in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

#pragma warning disable CS0618 // PuzzleMetadata's [Obsolete] fields are the server's field names.

// GameConfig, the puzzle catalog, PuzzleCategoryManager, PuzzleManager, LoadApiDataManager,
// PlayerService, PlayerStoreService and the daily notification, against the game-server stand-in
// (ids and names from stubs/GameServer/Data) or a FakeServer.
[Collection("Engine")]
public class ServiceTests : EngineTest
{
    [Fact]
    public void RemoteConfigTakesEachNonEmptyValueAndKeepsTheOthers()
    {
        // Values and Config list the same eight settings in the same order, so index i of one
        // matches index i of the other.
        string[] Values() => new[] { GameConfig.CMSServer, GameConfig.GameAPIServer, GameConfig.firstTimeCategory, GameConfig.firstTimeTitle,
            GameConfig.firstTimeSeason, GameConfig.firstTimePuzzle, GameConfig.privacyTextUrl, GameConfig.termsTextUrl };
        APIGetRemoteConfig.APIResponse Config(params string[] v) => new APIGetRemoteConfig.APIResponse { cmsserver = v[0], gameserver = v[1],
            firstTimeCategory = v[2], firstTimeTitle = v[3], firstTimeSeason = v[4], firstTimePuzzle = v[5], privacyTextUrl = v[6], termsTextUrl = v[7] };
        string[] before = Values();

        // Both null and empty count as absent. gameserver "" keeps before[1] and firstTimeTitle
        // null keeps before[3], while the non-empty values replace theirs.
        GameConfig.ApplyRemoteConfig(Config("http://cms", "", "c9", null, "s9", "", "privacy", null));
        Assert.Equal(new[] { "http://cms", before[1], "c9", before[3], "s9", before[5], "privacy", before[7] }, Values());

        // This call fills exactly the slots the first call left alone. Its nulls and empties keep
        // the first call's values, so all eight end up set.
        GameConfig.ApplyRemoteConfig(Config(null, "http://game", "", "t9", null, "p9", "", "terms"));
        Assert.Equal(new[] { "http://cms", "http://game", "c9", "t9", "s9", "p9", "privacy", "terms" }, Values());
    }

    [Fact]
    public void CatalogFetchesFillTheCatalogAndARestartReadsItFromTheCache()
    {
        StartGameServer();
        var catalog = new PuzzleCatalogService();
        Assert.Empty(catalog.Categories);
        Run(catalog.FetchCategories());
        Run(catalog.FetchSeasonEpisodes("s1"));
        Run(catalog.FetchTodayPuzzles());
        // Fetching today's puzzles sets off further requests, and RunUntilIdle waits up to 10 for
        // them to finish.
        Assert.True(EngineHost.RunUntilIdle(10)); // the titles and seasons of today's puzzles
        Assert.True(catalog.TodayPuzzleRefreshTime > DateTime.UtcNow);

        // After the reset the old instance and a brand-new one must report the same data, which
        // shows a restart reads it back from the cache.
        EngineHost.Reset();
        foreach (PuzzleCatalogService c in new[] { catalog, new PuzzleCatalogService() })
        {
            Assert.Equal(new[] { "c1", "c2" }, c.Categories.Select(x => x.CategoryID));
            Assert.Equal(new[] { "p1", "p2" }, c.GetEpisodes("s1").Select(x => x.ID));
            Assert.Equal(new[] { "p3", "p5" }, c.TodayPuzzles.Select(x => x.ID));
            Assert.True(c.IsTodayPuzzle("p5") && !c.IsTodayPuzzle("p1"));
            Assert.Equal("s4", c.GetEpisode("p5").SeasonID);
            // FetchTitles is never called here, so t3 under c2 and season s4 can only come from
            // the follow-up requests made for today's puzzle p5.
            Assert.Equal(new[] { "t3" }, c.GetTitles("c2").Select(x => x.SubCategoryID));
            Assert.Equal(new[] { "s1", "s2" }, c.GetSeasons("t1").Select(x => x.SeasonID));
            Assert.Equal(new[] { "s4" }, c.GetSeasons("t3").Select(x => x.SeasonID));
        }
    }

    [Fact]
    public void CategoryNamesComeFromTheCatalogAndOwnershipFromThePlayer()
    {
        StartGameServer();
        var catalog = PuzzleCatalogService.Instance;
        catalog.AllowFreshLoading();
        Run(catalog.FetchCategories());
        Run(catalog.FetchTitles("c2"));
        Run(catalog.FetchTitleSeasons("t1"));
        Run(catalog.FetchSeasonEpisodes("s1"));
        var m = PuzzleCategoryManager.Instance;
        // An unknown category c9 and an unknown episode p9 both give an empty title.
        Assert.Equal(new[] { "Harbor Mysteries", "Foghorn Street", "Long Shadows", "Roots and Rain", "", "" },
            new[] { m.GetCategoryTitle("c2"), m.GetSubCategoryTitle("t3"), m.GetSeasonTitle("s2"), m.GetEpisodeTitle("p2"), m.GetCategoryTitle("c9"), m.GetEpisodeTitle("p9") });

        ServerPlayer(); // a new player owns the free season s1 (t1, c1)
        // Ownership of a category or title is derived from the player's owned seasons. The free
        // season s1 marks c1 and t1 as owned, but not c2 or t3.
        Assert.True(m.IsAnySeasonPurchasedInCategory("c1") && m.IsAnySeasonByInSubCategory("t1"));
        Assert.False(m.IsAnySeasonPurchasedInCategory("c2") || m.IsAnySeasonByInSubCategory("t3"));
        // Unlocking today's p5 makes c2 and t3 count as owned, even though its season s4 was never
        // bought.
        PlayerStoreService.Instance.UnlockToday(new PuzzleMetadata { PuzzleID = "p5", CategoryID = "c2", SubCategoryID = "t3", SeasonID = "s4" });
        Assert.True(m.IsAnySeasonPurchasedInCategory("c2") && m.IsAnySeasonByInSubCategory("t3"));
    }

    [Fact]
    public void ResumeButtonShowsOnlyForAnUnfinishedEpisodeTheCatalogKnows()
    {
        StartGameServer();
        PuzzleCatalogService.Instance.AllowFreshLoading();
        Run(PuzzleCatalogService.Instance.FetchSeasonEpisodes("s1"));
        GameObject home = new GameObject("Home"), resume = new GameObject("Resume"), store = new GameObject("Store");
        Text text = resume.AddComponent<Text>();
        // Shown returns the episode name only when resume is visible and home and store are
        // hidden. It returns "home" only for the exact opposite, and "mixed" for any other
        // combination, so a half-applied toggle fails the test.
        string Shown()
        {
            PuzzleManager.SetResumeEpisodeName(home, resume, text, store);
            if (resume.activeSelf && !home.activeSelf && !store.activeSelf) return text.text;
            return !resume.activeSelf && home.activeSelf && store.activeSelf ? "home" : "mixed";
        }

        Assert.Equal("home", Shown()); // nothing played
        // Making p2 current with 40 progress shows its title "Roots and Rain" on the resume text.
        PuzzleStateService.MakePuzzleAsCurrent(PuzzleStateService.LoadPuzzle("p2"));
        PuzzleStateService.SetProgress("p2", 40);
        Assert.Equal("Roots and Rain", Shown());
        // Both the completion flag and 100 progress are set before the check, so the episode
        // counts as finished.
        PlayerPrefsX.SetBool("EpisodeCompleted_p2", true); // the completion flag
        PuzzleStateService.SetProgress("p2", 100);
        Assert.Equal("home", Shown());
        // p9 is current but missing from the catalog, so the home view stays.
        PuzzleStateService.MakePuzzleAsCurrent(PuzzleStateService.LoadPuzzle("p9"));
        Assert.Equal("home", Shown()); // unknown to the catalog
    }

    // The grid that follows (fresh or resumed) is the crossword tests' part: here the game manager
    // is awake but inactive, so its load does not start.
    [Fact]
    public void LoadPuzzleUnlocksTodaysPuzzleOnlyWhenNotOwnedAndSetsTheSelection()
    {
        StartGameServer();
        var catalog = PuzzleCatalogService.Instance;
        catalog.AllowFreshLoading();
        Run(catalog.FetchTodayPuzzles());
        Run(catalog.FetchSeasonEpisodes("s3"));
        PlayerContext player = ServerPlayer();
        // With s2 owned, today's p3 needs no unlock, which the last case depends on.
        player.seasons.Add("s2"); // owns the season of today's p3
        var scene = new GameObject("Scene");
        scene.AddComponent<UIManagerScript>().startUpPanel = new GameObject("Home");
        scene.AddComponent<GameManagerScript>().playArea = new GameObject("PlayArea");
        scene.SetActive(false);
        var m = PuzzleCategoryManager.Instance;
        string Load(string id)
        {
            Run(PuzzleManager.LoadPuzzle(catalog.GetEpisode(id), "AdSupport"));
            // The result joins category, title, season, episode, the today flag, and whether the
            // id was added to the player's puzzles.
            return string.Join("/", m.Category, m.SubCategory, m.Season, m.Episode, m.isPlayingTodaysPuzzle, player.puzzles.Contains(id));
        }

        // p5 is today's puzzle and its season s4 is not owned, so it is unlocked and added. p4 is
        // not today's, so nothing is added. p3 is today's, but s2 is owned, so it is flagged as
        // today's without being added.
        Assert.Equal("c2/t3/s4/p5/True/True", Load("p5"));
        Assert.Equal("c1/t2/s3/p4/False/False", Load("p4"));
        Assert.Equal("c1/t1/s2/p3/True/False", Load("p3"));
    }

    [Fact]
    public void DownloadImageSetsTheDownloadedSpriteAndAlwaysCallsBack()
    {
        string server = StartGameServer();
        var manager = new GameObject("LoadApiData").AddComponent<LoadApiDataManager>();
        var image = new GameObject("Image").AddComponent<Image>();
        // The old override is kept to check that it gets destroyed once it is replaced.
        Sprite old = image.overrideSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
        int calls = 0;

        LoadApiDataManager.Instance.DownloadImage(server + "/files/t1.png", image, () => calls++);
        Assert.True(Until(() => calls == 1));
        // One frame is needed because Unity's Destroy takes effect at the end of a frame. Until
        // then, the equality check against null would still see the old sprite as alive.
        EngineHost.Frame();
        Sprite downloaded = image.overrideSprite;
        // The file t1.png is 16 pixels wide, and the sprite built from it carries the
        // downloadedSprite name.
        Assert.Equal((DownloadRequest.downloadedSprite, 16), (downloaded.name, downloaded.texture.width));
        Assert.True(old == null); // the old override is freed

        // An empty URL and a missing file both still call back, which brings calls to 3. The
        // sprite shown stays the one from the first download.
        manager.DownloadImage("", image, () => calls++);
        manager.DownloadImage(server + "/files/missing.png", image, () => calls++);
        Assert.True(Until(() => calls == 3));
        Assert.Same(downloaded, image.overrideSprite);
    }

    [Fact]
    public void CategoriesAreFetchedAtStartAndAgainWhenTheNetworkReturnsWithNone()
    {
        bool up = true;
        string categories = "[]";
        // The handler answers 503 while up is false. While up, it returns the current categories
        // JSON for the category list and an empty object for every other path.
        var server = Fake((s, r) => !up ? FakeServer.Status(r, 503)
            : s.Path == "/api/get_category_list" ? "{\"success\":\"true\",\"Data\":" + categories + "}" : "{}");
        var catalog = PuzzleCatalogService.Instance;
        catalog.AllowFreshLoading();
        // The first fetch gets an empty list. Fetching the remote config afterwards does not fill
        // it.
        Run(catalog.FetchCategories()); // leaves the catalog without categories
        catalog.AllowFreshLoading();
        Run(RemoteConfigService.Instance.FetchConfig());
        Assert.Empty(catalog.Categories);

        up = false;
        categories = "[{\"CategoryID\":\"c1\",\"CategoryName\":\"Garden Tales\"}]";
        // Adding the manager fetches categories at start. With the server down, this second
        // request fails and the request manager marks itself offline.
        new GameObject("LoadApiData").AddComponent<LoadApiDataManager>();
        Assert.True(Until(() => server.Requests("/api/get_category_list").Count == 2 && !RequestManager.Instance.IsOnline));
        Assert.Empty(catalog.Categories);
        // Once the server answers again, the categories arrive without any explicit fetch, because
        // coming back online with no categories triggers the retry.
        up = true;
        Assert.True(Until(() => catalog.Categories.Count == 1));
    }

    [Fact]
    public void LoginIsSavedAndReusedAndTheCachedPlayerServesOffline()
    {
        string server = StartGameServer();
        var first = new PlayerService();
        first.Init();
        // The first login creates a player, and the free season s1 comes with it.
        Assert.True(Until(() => first.IsOnline));
        string id = first.Player.player.player_id;
        Assert.Contains("s1", first.Player.seasons);

        EngineHost.Reset(); // the app restarts, offline
        // Pointing at a free port makes every request fail. The id and seasons that follow can
        // only come from the saved player data.
        UseServer("http://127.0.0.1:" + FreePort());
        var second = new PlayerService();
        second.Init();
        EngineHost.RunFor(0.5f);
        Assert.False(second.IsOnline);
        Assert.Equal(id, second.Player.player.player_id);
        Assert.Contains("s1", second.Player.seasons);

        // On reconnect the retried login uses the saved identity, so the player id stays the same.
        UseServer(server); // back online: the retried login is the saved one
        Assert.True(Until(() => second.IsOnline));
        Assert.Equal(id, second.Player.player.player_id);
    }

    [Fact]
    public void SocialLoginLinksAnUnknownIdAndSwitchesToTheAccountThatHasIt()
    {
        string server = StartGameServer();
        PlayerService OnlinePlayer()
        {
            var service = new PlayerService();
            service.Init();
            Assert.True(Until(() => service.IsOnline));
            return service;
        }
        PlayerService a = OnlinePlayer();
        string idA = a.Player.player.player_id;
        // The social login made against the unreachable address must report failure and leave the
        // service offline.
        UseServer("http://127.0.0.1:" + FreePort()); // the lookup fails: the stored account logs in again once the server is back
        BaseAPI failed = null;
        a.LoginSocial("facebook", "fb-ann", "token", r => failed = r);
        Assert.True(Until(() => failed != null) && !failed.Success && !a.IsOnline);
        UseServer(server);
        Assert.True(Until(() => a.IsOnline) && a.Player.player.player_id == idA);
        // again starts out non-null. The Assert.Null below therefore shows that the callback ran
        // at once and was passed null.
        BaseAPI linked = null, again = new APIConnectionCheck();
        a.LoginSocial("facebook", "fb-ann", "token", r => linked = r);
        Assert.True(Until(() => linked != null));
        Assert.True(linked.Success && a.IsSocialLinked && a.Player.social_id == "fb-ann");
        a.LoginSocial("facebook", "fb-ann", "token", r => again = r);
        Assert.Null(again); // already linked: no request

        // On a new device the first login creates a separate player, so its id differs from idA.
        NewDevice();
        PlayerService b = OnlinePlayer();
        Assert.NotEqual(idA, b.Player.player.player_id);
        // Logging in with an id already linked to another account switches this service to that
        // account. A null callback is accepted here.
        b.LoginSocial("facebook", "fb-ann", "token", null);
        Assert.True(Until(() => b.IsOnline && b.Player.player.player_id == idA));
        Assert.Equal("fb-ann", b.Player.social_id);
        // A fresh service on the same device logs in as idA, which shows the switched identity was
        // saved.
        Assert.Equal(idA, OnlinePlayer().Player.player.player_id); // the switched login is saved
    }

    [Fact]
    public void StoreCallsKeepWhatTheServerConfirms()
    {
        StartGameServer();
        PlayerContext player = ServerPlayer(); // one season pass
        var store = PlayerStoreService.Instance;
        // Call starts a store request and waits until its callback delivers a result.
        BaseAPI Call(Action<Action<BaseAPI>> call)
        {
            BaseAPI result = null;
            call(r => result = r);
            Assert.True(Until(() => result != null));
            return result;
        }
        PuzzleTitleSeason Season(string title, string season) => new PuzzleTitleSeason { SubCategoryID = title, SeasonID = season };

        // The one season pass buys s2, and the balance drops from 1 to 0.
        Assert.True(Call(cb => store.PurchaseSeason("c1", Season("t1", "s2"), cb)).Success);
        Assert.True(store.IsSeasonPurchased("s2") && player.player.balance.season_pass == 0);
        Assert.False(Call(cb => store.PurchaseSeason("c2", Season("t3", "s4"), cb)).Success); // no pass left
        Assert.False(store.IsSeasonPurchased("s4"));
        // Both receipts are rejected, so the subscription and the pass balance stay as the server
        // last confirmed them.
        Assert.False(Call(cb => store.Subscribe("android", "receipt", "monthly", cb)).Success); // the store answers unpaid
        Assert.False(Call(cb => store.PurchaseSeasonPass("android", "receipt", "passes", cb)).Success);
        Assert.True(!player.IsSubscribed && player.player.balance.season_pass == 0);

        int changed = 0;
        Action onChanged = () => changed++;
        // The handler is removed in finally so that the shared PlayerService does not carry this
        // counter into later facts.
        PlayerService.Instance.OnPlayerDataChanged += onChanged;
        try
        {
            store.UnlockToday(new PuzzleMetadata { PuzzleID = "p5", CategoryID = "c2", SubCategoryID = "t3", SeasonID = "s4" });
            Assert.True(store.IsEpisodeUnlocked("p5")); // at once
            Assert.True(Until(() => changed == 1)); // then confirmed and saved
            // The confirmed unlock is persisted as JSON under the player_data key of PlayerPrefs.
            Assert.Contains("p5", JsonUtility.FromJson<PlayerContext>(PlayerPrefs.GetString("player_data")).puzzles);
        }
        finally
        {
            PlayerService.Instance.OnPlayerDataChanged -= onChanged;
        }
    }

    [Fact]
    public void TodaysPuzzlesReplaceTheDailyNotificationsFromTheRefreshTime()
    {
        DateTime refresh = default;
        // The fake answers every request with no puzzles and the current refresh time, which Check
        // sets before each fetch.
        Fake((s, r) => "{\"success\":\"true\",\"puzzles\":[],\"refreshTime\":\"" + refresh.ToString("yyyy-MM-dd HH:mm:ss") + "\"}");
        void Check(DateTime at, DateTime expected)
        {
            refresh = at;
            // Taking the records first discards any earlier calls, so only this fetch's
            // notification calls are read.
            EngineHost.TakeRecords();
            Run(PuzzleCatalogService.Instance.FetchTodayPuzzles());
            List<string> records = EngineHost.TakeRecords();
            // cancels captures the id of each ClearPendingNotification call. sets captures the id
            // and the delay in seconds of each SetPendingNotificationBySeconds call, and both keep
            // their record index.
            var cancels = records.Select((x, i) => (i, m: Regex.Match(x, @"ClearPendingNotification\([^,]*, (-?\d+)\)"))).Where(x => x.m.Success).ToList();
            var sets = records.Select((x, i) => (i, m: Regex.Match(x, @"SetPendingNotificationBySeconds\([^,]*, (-?\d+), (\d+),"))).Where(x => x.m.Success).ToList();
            Assert.Equal(GameConfig.notificationDaysAhead, sets.Select(x => x.m.Groups[1].Value).Distinct().Count());
            // The ids cancelled are exactly the ids scheduled, in the same order, one for each day
            // ahead.
            Assert.Equal(sets.Select(x => x.m.Groups[1].Value), cancels.Select(x => x.m.Groups[1].Value));
            Assert.True(cancels.Last().i < sets[0].i); // the old ones are cancelled first
            double first = (expected.AddMinutes(1) - DateTime.UtcNow).TotalSeconds;
            for (int day = 0; day < sets.Count; day++)
            {
                // Day d fires one minute after the expected refresh plus d times 86400 seconds.
                // For a refresh 3 hours ahead, day 0 is about 10860 seconds and day 1 about 97260.
                // The window allows 5 seconds for time spent in the test and 1 second for
                // rounding.
                Assert.InRange(int.Parse(sets[day].m.Groups[2].Value), first + day * 86400 - 5, first + day * 86400 + 1);
            }
        }

        DateTime now = DateTime.UtcNow;
        Check(now.AddHours(3), now.AddHours(3));
        // When the refresh time is already past, the next one is the default daily hour. That hour
        // is set one hour back, so it has already passed today and the expected time falls on
        // tomorrow.
        GameConfig.defaultDailyPuzzleHour = Math.Max(now.Hour - 1, 0); // passed today
        Check(now.AddHours(-1), now.Date.AddHours(GameConfig.defaultDailyPuzzleHour).AddDays(1)); // a past refresh time
    }
}
