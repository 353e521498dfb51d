/*
 * Keeps the player's account and progress data in step with the server, and caches it in
 * PlayerPrefs. Init loads the cached player data and the stored login credentials. Login then
 * sends those credentials, and when it is answered, GetPlayerData replaces the cached data with
 * the server's copy and raises the change events. A Facebook sign-in goes through LoginSocial. If
 * an account is already tied to that social id, it logs in as that account and carries the old
 * account's subscription over; otherwise LinkSocial links the id to the current account.
 * IsRequesting and IsOnline gate these flows so that only one login runs at a time.
 */
using System;
using Purchasing;
using UnityEngine;

public class PlayerService : CSharpSingleton<PlayerService>
{
    /// <summary>
    /// PlayerPrefs key for the JSON of the stored player id and login token; localCacheDataKey
    /// holds the JSON of the whole cached PlayerContext.
    /// </summary>
    private const string playerLoginInfoKey = "player_login_info";
    private const string localCacheDataKey = "player_data";
    
    /// <summary>
    /// Credentials kept between sessions; the field names are the JSON keys JsonUtility writes.
    /// </summary>
    [Serializable]
    private class LoginInfo
    {
        public string player_id;
        
        public string login_token;
    }

    public event Action OnPlayerDataChanged;
    public event Action OnPlayerInitialized;

    /// <summary>
    /// Stored through PlayerPrefsX under its own key and false until set; OnSocialAuthenticated
    /// sets it to true once Facebook reports a login.
    /// </summary>
    public static bool LoginChoiceMade
    {
        get { return PlayerPrefsX.GetBool("loginChoiceMade", false); }
        set { PlayerPrefsX.SetBool("loginChoiceMade", value); }
    }

    /// <summary>
    /// Reads 0 when never stored; the private setter both writes the value and raises
    /// OnPlayerDataChanged so listeners see it.
    /// </summary>
    public static int LastMyPuzzlesOpenTime
    {
        get { return PlayerPrefs.GetInt("LastMyPuzzlesOpenTime", 0); }
        private set
        {
            PlayerPrefs.SetInt("LastMyPuzzlesOpenTime", value);
            Instance.RaisePlayerDataChanged();
        }
    }
    
    private LoginInfo PlayerLoginInfo;
    
    /// <summary>
    /// Set when a Facebook auth result arrives before player data has synced; GetPlayerData replays
    /// that auth once the sync finishes.
    /// </summary>
    private bool hasPendingSocialLogin;

    /// <summary>
    /// Makes OnPlayerInitialized fire only on the first successful data fetch after Init.
    /// </summary>
    private bool playerInitialized;

    public PlayerContext Player { get; private set; }
    
    public bool IsInitialized { get; private set; }
    
    /// <summary>
    /// player data synced 
    /// </summary>
    public bool IsOnline { get; private set; }
    
    /// <summary>
    /// True while a login or social request is outstanding; Login returns early while it is set,
    /// and the request callbacks clear it.
    /// </summary>
    public bool IsRequesting { get; private set; }
    
    /// <summary>
    /// All three must hold: a player context, its player record, and a non-empty social id.
    /// </summary>
    public bool IsSocialLinked
    {
        get { return Player != null && Player.player != null && ! string.IsNullOrEmpty(Player.social_id); }
    }

    // get local cached data first, then request player data from server
    public void Init()
    {
        // Repeated calls do nothing, so the Facebook handler is subscribed only once.
        if (IsInitialized)
        {
            return;
        }

        playerInitialized = false;
        
        // The "{}" default makes a first launch still yield an instance with default fields; this
        // cached copy is used, with IsOnline false, until the server answers.
        string json = PlayerPrefs.GetString(localCacheDataKey, "{}");
        Player = JsonUtility.FromJson<PlayerContext>(json);
        IsOnline = false;

        json = PlayerPrefs.GetString(playerLoginInfoKey, "{}");
        // On a first launch both fields are null, so Login sends empty credentials and saves
        // whatever id and token the server returns.
        PlayerLoginInfo = JsonUtility.FromJson<LoginInfo>(json);

        // Subscribed before Login so that an auth result arriving during the login is caught and
        // deferred through hasPendingSocialLogin.
        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += OnSocialAuthenticated;
        IsInitialized = true;

        Login();
    }

    /// <summary>
    /// Copies the player's puzzles update time into PlayerPrefs, and the setter raises
    /// OnPlayerDataChanged; Player.player must be non-null.
    /// </summary>
    public static void UpdateLastMyPuzzlesOpenTime()
    {
        LastMyPuzzlesOpenTime = Instance.Player.player.puzzles_update_time;
    }

    /// <summary>
    /// Arguments that are missing fall back to the stored credentials. With transferSubscription,
    /// the stored credentials are also sent as the account to take the subscription from;
    /// LoginSocial uses this when switching to the account found for a social id.
    /// </summary>
    private void Login(string playerId = null, string loginToken = null, bool transferSubscription = false)
    {
        // Prevents overlapping logins; IsRequesting stays true until GetPlayerData's callback
        // clears it.
        if (IsOnline || IsRequesting)
        {
            return;
        }
        
        if (string.IsNullOrEmpty(playerId))
        {
            playerId = PlayerLoginInfo.player_id;
        }

        if (string.IsNullOrEmpty(loginToken))
        {
            loginToken = PlayerLoginInfo.login_token;
        }

        string subscribePlayerId = null;
        string subscribeLoginToken = null;
        if (transferSubscription)
        {
            subscribePlayerId = PlayerLoginInfo.player_id;
            subscribeLoginToken = PlayerLoginInfo.login_token;
        }
        
        IsRequesting = true;
        
        var request = new APILogin(playerId, loginToken, subscribePlayerId, subscribeLoginToken);
        request.AutoRetry(() =>
        {
            // A response that names a player replaces the saved credentials. A new token is used
            // only if one was returned; otherwise the token passed in is saved with the new id.
            // Player data is fetched whether or not a player was named.
            if (request.Response.player != null && ! string.IsNullOrEmpty(request.Response.player.player_id))
            {
                playerId = request.Response.player.player_id;

                if (! string.IsNullOrEmpty(request.Response.login_token))
                {
                    loginToken = request.Response.login_token;
                }
                
                SaveLoginInfo(playerId, loginToken);
            }

            GetPlayerData();
        });
    }

    /// <summary>
    /// The result argument is not read; the Facebook singleton's state is checked instead, which is
    /// why GetPlayerData can replay this with null.
    /// </summary>
    private void OnSocialAuthenticated(Facebook.Unity.ILoginResult result)
    {
        // Before the first sync the login is deferred so it does not overlap the Login request
        // already running.
        if (! IsOnline)
        {
            hasPendingSocialLogin = true;
            return;
        }
        
        hasPendingSocialLogin = false;
        
        if (SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            LoginChoiceMade = true;
            LoginSocial("facebook",
                SA_Singleton<SPFacebook>.instance.UserId,
                SA_Singleton<SPFacebook>.instance.AccessToken,
                null);
        }
        else
        {
            ConsoleLog.LogError("Failed to log in");
        }
    }

    /// <summary>
    /// The callback receives the finished request, or null when this social id is already linked to
    /// the player and nothing was sent.
    /// </summary>
    public void LoginSocial(string platform, string social_id, string social_token, Action<BaseAPI> callback)
    {
        if (IsSocialLinked && social_id == Player.social_id)
        {
            if (callback != null)
            {
                callback(null);
            }
            
            return;
        }
        
        // Clearing IsOnline and cancelling the pending fetch stops old player data from landing
        // while the account may be switching.
        IsOnline = false;
        IsRequesting = true;
        
        if (getPlayerDataRequest != null)
            getPlayerDataRequest.Cancel();

        if (getLoginInfoBySocialRequest != null)
            getLoginInfoBySocialRequest.Cancel();

        getLoginInfoBySocialRequest = new APIGetLoginInfoBySocial(platform, social_id, social_token);
        getLoginInfoBySocialRequest.Send(() =>
        {
            // Cleared before either branch, because Login returns early while IsRequesting is
            // true.
            IsRequesting = false;

            if (! getLoginInfoBySocialRequest.Success)
            {
                // The stored account logs in again, since its data fetch was cancelled above.
                Login();

                if (callback != null)
                {
                    callback(getLoginInfoBySocialRequest);
                }
                
                return;
            }

            var response = getLoginInfoBySocialRequest.Response;
            
            string loginToken = response.login_token;
            string playerId = null;
            if (response.player != null)
            {
                playerId = response.player.player_id;
            }

            // A missing token or player id means no account is tied to this social id yet, so it
            // is linked to the current account; otherwise the app logs in as the account that was
            // found.
            bool needsLink = string.IsNullOrEmpty(loginToken) || string.IsNullOrEmpty(playerId);
            if (needsLink)
            {
                LinkSocial(platform, social_id, social_token, callback);
            }
            else
            {
                Login(playerId, loginToken, true);
            }
        });
    }

    private void LinkSocial(string platform, string social_id, string social_token, Action<BaseAPI> callback)
    {
        IsRequesting = true;
        // LoginSocial cleared IsOnline before the lookup, so it is set back here; the link request
        // uses the current account's stored token.
        IsOnline = true;

        var linkSocialRequest = new APILinkSocial(PlayerLoginInfo.login_token, platform, social_id, social_token, true);
        linkSocialRequest.Send(() =>
        {
            IsRequesting = false;
            
            if (linkSocialRequest.Success)
            {
                // The local social id is written only on success and is then cached, which makes
                // IsSocialLinked true for later calls.
                Player.social_id = social_id;
                SavePlayerContext();
            }

            if (callback != null)
            {
                callback(linkSocialRequest);
            }
        });
    }
    
    private APIGetPlayerData getPlayerDataRequest;

    private void GetPlayerData()
    {
        // Cancelling the earlier fetch makes only the newest response replace Player.
        if (getPlayerDataRequest != null)
            getPlayerDataRequest.Cancel();

        getPlayerDataRequest = new APIGetPlayerData();
        getPlayerDataRequest.AutoRetry(() =>
        {
            // The server's copy replaces the whole context and is cached right away.
            Player = getPlayerDataRequest.Response;
            
            SavePlayerContext();
            IsOnline = true;
            IsRequesting = false;

            // Runs after IsOnline is set, so the replayed auth goes ahead instead of being
            // deferred again.
            if (hasPendingSocialLogin)
            {
                OnSocialAuthenticated(null);
            }

            if (OnPlayerDataChanged != null)
            {
                OnPlayerDataChanged();
            }

            if (! playerInitialized)
            {
                playerInitialized = true;
                if (OnPlayerInitialized != null)
                {
                    OnPlayerInitialized();
                }
            }
        });
    }
    
    private APIGetLoginInfoBySocial getLoginInfoBySocialRequest;

    private void SaveLoginInfo(string playerId, string loginToken)
    {
        // If either value is empty, the stored pair is left untouched, so it is never half
        // overwritten.
        if (string.IsNullOrEmpty(loginToken) || string.IsNullOrEmpty(playerId))
        {
            return;
        }
        
        PlayerLoginInfo.player_id = playerId;
        PlayerLoginInfo.login_token = loginToken;
        PlayerPrefs.SetString(playerLoginInfoKey, JsonUtility.ToJson(PlayerLoginInfo));
        PlayerPrefs.Save();
    }

    // ignore duplicate puzzle, category or subcategory
    public bool AddUnlockedPuzzle(string puzzle_id, string category_id, string subcategory_id, string season_id)
    {
        // Season ids follow the same rule. The method returns true in every case and neither saves
        // nor raises events; callers call SavePlayerContext themselves.
        if (! string.IsNullOrEmpty(puzzle_id) && ! Player.puzzles.Contains(puzzle_id))
        {
            Player.puzzles.Add(puzzle_id);
        }

        if (! string.IsNullOrEmpty(category_id) && ! Player.parent_categories.Contains(category_id))
        {
            Player.parent_categories.Add(category_id);
        }

        if (! string.IsNullOrEmpty(subcategory_id) && ! Player.parent_titles.Contains(subcategory_id))
        {
            Player.parent_titles.Add(subcategory_id);
        }

        if (! string.IsNullOrEmpty(season_id) && ! Player.parent_seasons.Contains(season_id))
        {
            Player.parent_seasons.Add(season_id);
        }

        return true;
    }

    public bool AddPurchasedSeason(string season_id)
    {
        // Returns false for an empty or already listed id and true when the id was added; saving
        // is left to the caller.
        if (string.IsNullOrEmpty(season_id) || Player.seasons.Contains(season_id))
        {
            return false;
        }

        Player.seasons.Add(season_id);
        
        return true;
    }

    public void SavePlayerContext()
    {
        // Writes the whole context as JSON and flushes PlayerPrefs to disk.
        PlayerPrefs.SetString(localCacheDataKey, JsonUtility.ToJson(Player));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Lets other services notify listeners after they change Player directly.
    /// </summary>
    public void RaisePlayerDataChanged()
    {
        if (OnPlayerDataChanged != null)
        {
            OnPlayerDataChanged();
        }
    }
}
