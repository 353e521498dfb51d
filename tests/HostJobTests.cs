/*
 * Drives the whole game through HostRunner, which runs a server and a separate host process fed
 * typed commands. Each test splits the host's stdout into screens with Screens or LastScreen and
 * checks the rendered text. Some tests also read the server's players.json. A second Run on the
 * same runner restarts the host on the same device folder, while NewDevice empties that folder to
 * act as a fresh install against the same server state. Action steps run test code between
 * commands once the host has caught up, and each one adds a screen to the output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>What the game offers from the start to notifications, through the host process and its typed commands.</summary>
public class HostJobTests
{
    /// <summary>
    /// Returns 0 when players.json has not been written yet. Otherwise it counts the properties of
    /// the players object, one per stored player.
    /// </summary>
    static int PlayerCount(HostRunner runner)
    {
        if (!File.Exists(Path.Combine(runner.ServerStateDir, "players.json")))
        {
            return 0;
        }
        using var state = JsonDocument.Parse(File.ReadAllText(Path.Combine(runner.ServerStateDir, "players.json")));
        int count = 0;
        foreach (JsonProperty player in state.RootElement.GetProperty("players").EnumerateObject())
        {
            count++;
        }
        return count;
    }

    [Fact]
    public void StartPlaysTheSplashThenShowsHomeWithTodaysPuzzles()
    {
        using var runner = new HostRunner();
        string screen = runner.Run("screen");

        Assert.Contains("movie intro.mp4", screen);
        int sample = screen.IndexOf("The Green Door");
        int today1 = screen.IndexOf("A Lantern Lost");
        int today2 = screen.IndexOf("Salt on the Step");
        // IndexOf gives -1 for a missing title, so this chain checks that all three are present
        // and that the sample puzzle comes before today's two.
        Assert.True(sample >= 0 && sample < today1 && today1 < today2, screen);
        Assert.Equal(1, PlayerCount(runner));

        // A second Run is a restart on the same device data, so it signs in as the stored player
        // and the count stays at 1.
        string again = runner.Run("screen");
        Assert.Contains("Salt on the Step", again);
        Assert.Equal(1, PlayerCount(runner));
    }


    /// <summary>
    /// Rewrites the runner's own copy of remoteconfig.json. The text must match the exact form
    /// "maintenance": true or false with one space, or the file is left unchanged.
    /// </summary>
    static void SetMaintenance(HostRunner runner, bool on)
    {
        string config = Path.Combine(runner.ServerDataDir, "remoteconfig.json");
        File.WriteAllText(config, Regex.Replace(File.ReadAllText(config), "\"maintenance\": (true|false)", "\"maintenance\": " + (on ? "true" : "false")));
    }

    /// <summary>
    /// Returns null when the player's context has no social_id. GetProperty throws if players.json
    /// lacks the player id.
    /// </summary>
    static string SocialId(HostRunner runner, string playerId)
    {
        using var state = JsonDocument.Parse(File.ReadAllText(Path.Combine(runner.ServerStateDir, "players.json")));
        JsonElement context = state.RootElement.GetProperty("players").GetProperty(playerId).GetProperty("context");
        return context.TryGetProperty("social_id", out JsonElement id) ? id.GetString() : null;
    }

    /// <summary>A fresh install on the same server: an empty device data folder.</summary>
    static void NewDevice(HostRunner runner)
    {
        // Only the device folder is wiped. The server state keeps every player, so a later sign-in
        // can find an existing account.
        Directory.Delete(runner.DataDir, true);
        Directory.CreateDirectory(runner.DataDir);
    }

    /// <summary>Opens The Green Door (p1) and solves it: across CORAL, EASEL, TUNIC; down CHEST, RESIN, LILAC
    /// (a second tap on a selected cell picks its down word).</summary>
    static readonly string[] SolveGreenDoor = new[] { "click TodayPuzzle 1", "click PlayDailyButton" }
        .Concat(Word("", "CORAL")).Concat(Word("Cell_1_3", "EASEL")).Concat(Word("Cell_1_5", "TUNIC"))
        .Concat(Word("Cell_1_5", "HS")).Concat(Word("Cell_3_5 Cell_3_5", "EI")).Concat(Word("Cell_5_5 Cell_5_5", "IA")).ToArray();

    /// <summary>
    /// Turns each space-separated cell name into a click and then each letter into a Key_ click.
    /// For example, Word("Cell_3_5 Cell_3_5", "EI") gives two clicks on Cell_3_5 followed by Key_E
    /// and Key_I. An empty cells string gives only key clicks, which type into the current
    /// selection.
    /// </summary>
    static IEnumerable<string> Word(string cells, string letters)
    {
        return cells.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(c => "click " + c).Concat(letters.Select(c => "click Key_" + c));
    }

    [Fact]
    public void WelcomeAsGuestIsRememberedAndLinksPrivacyAndTerms()
    {
        using var r = new HostRunner();
        // The URL checks look at s[1], the screen taken after the privacy, terms and guest clicks.
        string[] s = HostRunner.Screens(r.Run("screen", "click PrivacyButton", "click TermsButton", "click GuestButton", "screen"));
        Assert.Contains("GuestButton [Button] \"Play as guest\"", s[0]);
        Assert.Contains("open url " + r.ServerUrl + "/files/privacy.txt", s[1]);
        Assert.Contains("open url " + r.ServerUrl + "/files/terms.txt", s[1]);
        Assert.DoesNotContain("WelcomePanel", s[1]);
        // A restart on the same device folder must not show the welcome panel again, so the guest
        // choice is stored on the device.
        Assert.DoesNotContain("WelcomePanel", r.Run("screen"));
    }

    [Fact]
    public void HomeShowsBalanceBadgeFreeBubbleAndNewSeasonsOpenTheirTitle()
    {
        using var r = new HostRunner();
        string[] s = HostRunner.Screens(r.Run("click GuestButton", "screen", "click MyPuzzlesButton", "click HomeButton", "screen",
            "click NewSeason 3", "screen"));
        Assert.Contains("TodayLabelPlural \"Today's Puzzles\"", s[0]);
        Assert.Contains("PassesButton [Button] \"1\"", s[0]);
        // The NEW badge is shown on the first visit and is gone after My Puzzles has been opened
        // once, while FREE stays.
        Assert.Contains("MyPuzzlesButton [Button] \"My Puzzles\" \"NEW\" \"FREE\"", s[0]);
        Assert.Contains("MyPuzzlesButton [Button] \"My Puzzles\" \"FREE\"", s[1]);
        Assert.Contains("TitleName \"Foghorn Street\"", s[2]);
        Assert.Contains("Low Tide [Button]", s[2]);
    }

    [Fact]
    public void TodaysPuzzlePlaysAfterTheAdThenWithoutAndKillAdsOpensSubscriptions()
    {
        using var r = new HostRunner();
        string[] s = HostRunner.Screens(r.Run("click TodayPuzzle 2", "screen", "click PlayDailyButton", "screen", "click BackButton",
            "click TodayPuzzle 2", "screen", "click KillAdsButton", "screen"));
        Assert.Contains("DailyDescription \"Where did the light go?\"", s[0]);
        // The first play of a daily puzzle asks for an ad. Once it has been played, s[2] shows a
        // plain Play button.
        Assert.Contains("PlayDailyButton [Button] \"Watch an ad and play\"", s[0]);
        Assert.Contains("ad shown", s[1]);
        Assert.Contains("Title \"A Lantern Lost\"", s[1]);
        Assert.Contains("PlayDailyButton [Button] \"Play\"", s[2]);
        Assert.DoesNotContain("DailyPuzzlePopup", s[3]);
        Assert.Contains("SubscriptionTab [x]", s[3]);
    }

    [Fact]
    public void SubscriptionPanelTabsShowTheirPriceTagsAndInformation()
    {
        using var r = new HostRunner();
        string[] s = HostRunner.Screens(r.Run("click PassesButton", "screen", "click SubscriptionTab", "click InfoButton", "click MonthlyButton", "screen"));
        Assert.Contains("SeasonPassesTab [x]", s[0]);
        // The fixed newline and indentation in this text must match how the host prints nested
        // elements.
        Assert.Contains("Amount \"3 Season Passes\"\n        Price \"$2.99\"", s[0]);
        Assert.Contains("Amount \"21 Season Passes\"\n        Price \"$17.99\"", s[0]);
        Assert.DoesNotContain("SubscriptionContent", s[0]);
        Assert.Contains("SubscriptionTab [x]", s[1]);
        Assert.DoesNotContain("SeasonPassesContent", s[1]);
        Assert.Contains("SixMonthsButton [Button] \"6 months\" \"$19.99\"", s[1]);
        Assert.Contains("PriceTag \"$4.99\"", s[1]);
        Assert.Contains("InformationText", s[1]);
        Assert.Contains("analytics In the subscription model popup, tracks taps on monthly option.", s[1]);
    }

    [Fact]
    public void SettingsSoundOffStaysOffAndEmailUsCarriesThePlayerId()
    {
        using var r = new HostRunner();
        string[] s = HostRunner.Screens(r.Run("click GuestButton", "click SettingsButton", "screen", "click SoundToggle", "click EmailUsButton",
            "click SettingsCloseButton", "click StoreButton", "screen"));
        // The player id shown in Settings must appear in the server's players.json, so the
        // displayed id is the server's own id.
        string id = Regex.Match(s[0], "PlayerId \"(\\d+)\"").Groups[1].Value;
        Assert.Contains("\"" + id + "\"", File.ReadAllText(Path.Combine(r.ServerStateDir, "players.json")));
        Assert.Matches("Version \"\\d", s[0]);
        Assert.Contains("SoundToggle [x]", s[0]);
        Assert.Contains("open url mailto:support@example.com?subject=FEEDBACK%2fSUGGESTION&body=", s[1]);
        Assert.Contains("PlayerID%3a%20" + id, s[1]);
        Assert.Contains("StoreTitles", s[1]);
        // After SoundToggle is switched off, no line containing "play " appears, even when the
        // store is opened.
        Assert.DoesNotContain("play ", s[1]);

        // A new session on the same device still has sound off and the volume slider at 0, so the
        // setting is stored on the device.
        string again = HostRunner.LastScreen(r.Run("click SettingsButton", "screen"));
        Assert.Contains("SoundToggle [ ]", again);
        Assert.Contains("VolumeSlider [slider 0]", again);
    }

    [Fact]
    public void RatingFiveStarsOpensTheStoreFewerAskToEmailUs()
    {
        using var r = new HostRunner();
        string five = HostRunner.LastScreen(r.Run(SolveGreenDoor.Append("click Star5").Append("screen").ToArray()));
        Assert.Contains("open url https://store.example.com/apps/crossword", five);
        Assert.DoesNotContain("RatingDialog", five);

        // The second rating is done on a fresh device folder, against the same server state.
        NewDevice(r);
        // s[0] is the rating dialog after the solve, s[1] comes after two stars and shows the
        // confirmation without opening anything, and s[2] comes after the mail button.
        string[] s = HostRunner.Screens(r.Run(SolveGreenDoor.Concat(new[] { "screen", "click Star2", "screen", "click RateEmailUsButton", "screen" }).ToArray()));
        Assert.Contains("Star5 [Button]", s[0]);
        Assert.Contains("RatingConfirmText", s[1]);
        Assert.DoesNotContain("open url", s[1]);
        Assert.Contains("open url mailto:support@example.com?subject=FEEDBACK%20(2%20stars)", s[2]);
        Assert.DoesNotContain("RatingConfirmDialog", s[2]);
    }

    [Fact]
    public void ServerStoppedShowsTheBannerUntilItIsBackAndTheRequestIsRetried()
    {
        using var r = new HostRunner();
        // Before each Action the runner sends a screen command, so s[0] is taken before the server
        // stops and s[1] after 2.5 seconds of failed requests. s[2] comes after the restart and
        // the 6-second wait that leaves time for the retry. The "p3" in players.json shows the
        // retried request reached the server.
        string[] s = HostRunner.Screens(r.Run((Action)r.StopServer, "click TodayPuzzle 2", "click PlayDailyButton", "wait 2.5",
            (Action)r.StartServer, "wait 6", "screen"));
        Assert.Contains("ConnectionLostBanner {visible=false}", s[0]);
        Assert.Contains("ConnectionLostBanner {visible=true}", s[1]);
        Assert.Contains("ConnectionLostBanner {visible=false}", s[2]);
        Assert.Contains("\"p3\"", File.ReadAllText(Path.Combine(r.ServerStateDir, "players.json")));
    }

    [Fact]
    public void MaintenanceShowsTheAlertAndStopsRequestsUntilAResumeRefetchesTheConfig()
    {
        using var r = new HostRunner();
        SetMaintenance(r, true);
        int during = -1;
        // The Action's screen is s[0] and shows the maintenance alert. during records that no
        // player was created while maintenance was on. Turning maintenance off and then pause and
        // resume makes the host fetch the config again, after which the login goes through.
        string[] s = HostRunner.Screens(r.Run((Action)(() => { during = PlayerCount(r); SetMaintenance(r, false); }), "pause", "resume", "wait 6", "screen"));
        Assert.Contains("AlertText \"Our server is down for maintenance!", s[0]);
        Assert.Equal(0, during);
        Assert.Contains("PassesButton [Button] \"1\"", s[1]);
        Assert.Contains("ConnectionLostBanner {visible=false}", s[1]);
        Assert.Equal(1, PlayerCount(r));
    }

    [Fact]
    public void FacebookLoginLinksTheAccountAndASecondDeviceSwitchesToIt()
    {
        // FacebookUser is passed to every later Run through an environment variable, so the
        // sign-in on the new device uses the same user.
        using var r = new HostRunner { FacebookUser = "Ann Lee" };
        string first = HostRunner.LastScreen(r.Run("click WelcomeFacebookButton", "click SettingsButton", "screen"));
        string id = Regex.Match(first, "PlayerId \"(\\d+)\"").Groups[1].Value;
        Assert.DoesNotContain("WelcomePanel", first);
        Assert.Contains("UserName \"Login as: Ann Lee\"", first);
        // The sign-in links the social id to the server-side player created on the first device.
        Assert.Equal("fb-ann-lee", SocialId(r, id));

        NewDevice(r);
        string second = HostRunner.LastScreen(r.Run("click WelcomeFacebookButton", "click SettingsButton", "screen"));
        // The second device signs in as the same user and is switched to the first device's player
        // id.
        Assert.Contains("PlayerId \"" + id + "\"", second);
    }

    [Fact]
    public void PushesAreLoggedAndTheDailyPuzzleNotificationsScheduled()
    {
        using var r = new HostRunner();
        string s = HostRunner.LastScreen(r.Run("push New puzzle today", "screen"));
        // Log holds the stderr of the last Run, where the received and opened push events are
        // logged.
        Assert.Contains("NotificationReceived, displayType: Notification, body: New puzzle today", r.Log);
        Assert.Contains("NotificationOpened, displayType: Notification, body: New puzzle today", r.Log);
        // Group 1 captures the notification id, which may be negative, and group 2 the delay in
        // seconds. The delay must fall between 1 second and one day plus a minute.
        Match day = Regex.Match(s, "android Notification.SetPendingNotificationBySeconds\\(activity, (-?\\d+), (\\d+), \"Today's Puzzle\", .*\\(\\+6 like it\\)");
        Assert.True(day.Success, s);
        Assert.InRange(int.Parse(day.Groups[2].Value), 1, 24 * 3600 + 60);
        // The next session starts by clearing the pending notification with that same id.
        Assert.Contains("android Notification.ClearPendingNotification(activity, " + day.Groups[1].Value + ")", r.Run("screen"));
    }
}
