/// <summary>
/// Game settings. The remote config (fetched from remoteConfigServer) names the servers and the
/// first-time puzzle; empty remote values keep the defaults below.
/// </summary>
public static class GameConfig
{
    public static string remoteConfigServer = "http://127.0.0.1:5080";

    public static string CMSServer = "http://127.0.0.1:5080";
    public static string GameAPIServer = "http://127.0.0.1:5080";

    public static float AutoRetryInterval = 5f;
    public static float CacheLifeTime = 3600f;

    public static string firstTimeCategory = "c1";
    public static string firstTimeTitle = "t1";
    public static string firstTimeSeason = "s1";
    public static string firstTimePuzzle = "p1";

    public static string contactEmail = "support@example.com";
    public static string privacyTextUrl = "https://www.example.com/privacy";
    public static string termsTextUrl = "https://www.example.com/terms";
    public static string storeURL = "https://store.example.com/apps/crossword";

    public static int notificationDaysAhead = 7;
    /// <summary>
    /// UTC hour used when today's puzzles give no refresh time ahead of now.
    /// </summary>
    public static int defaultDailyPuzzleHour = 14;

    public static string[] GetServers()
    {
        return new string[] { CMSServer, GameAPIServer };
    }

    public static void ApplyRemoteConfig(APIGetRemoteConfig.APIResponse config)
    {
        CMSServer = ValueOr(config.cmsserver, CMSServer);
        GameAPIServer = ValueOr(config.gameserver, GameAPIServer);
        firstTimeCategory = ValueOr(config.firstTimeCategory, firstTimeCategory);
        firstTimeTitle = ValueOr(config.firstTimeTitle, firstTimeTitle);
        firstTimeSeason = ValueOr(config.firstTimeSeason, firstTimeSeason);
        firstTimePuzzle = ValueOr(config.firstTimePuzzle, firstTimePuzzle);
        privacyTextUrl = ValueOr(config.privacyTextUrl, privacyTextUrl);
        termsTextUrl = ValueOr(config.termsTextUrl, termsTextUrl);
    }

    static string ValueOr(string value, string current)
    {
        return string.IsNullOrEmpty(value) ? current : value;
    }
}
