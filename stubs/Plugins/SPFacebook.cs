// Stands in for the plug-in's SPFacebook (Facebook sign-in and posting). Login succeeds one frame later
// as the user named by env CROSSWORD_FB_USER (default "Player One"); a post is recorded and succeeds.
using System;
using System.Collections;
using System.Linq;
using Facebook.Unity;
using UnityEngine;

public class SPFacebook : SA_Singleton<SPFacebook>
{
    private class LoginResult : FBImplementedResult, ILoginResult
    {
        public LoginResult() : base(null, null) { }
    }

    private int postCount;

    public event Action<ILoginResult> OnAuthCompleteAction;
    public event Action<FBPostResult> OnPostingCompleteAction;

    public bool IsLoggedIn { get; private set; }
    public string UserId { get; private set; }
    public string UserName { get; private set; }
    public string AccessToken { get; private set; }

    /// <summary>
    /// The permission flag is ignored and no Facebook sign-in happens, unlike the plug-in, which
    /// signs in through the Facebook SDK, where sign-in can fail or be cancelled.
    /// </summary>
    public void Login(bool withPublishPermissions)
    {
        StartCoroutine(CompleteLogin());
    }

    private IEnumerator CompleteLogin()
    {
        yield return null;
        string user = Environment.GetEnvironmentVariable("CROSSWORD_FB_USER");
        UserName = string.IsNullOrEmpty(user) ? "Player One" : user;
        UserId = "fb-" + new string(UserName.ToLowerInvariant().Select(c => char.IsLetterOrDigit(c) ? c : '-').ToArray());
        AccessToken = "token-" + UserId;
        IsLoggedIn = true;
        EngineHost.Record("facebook login " + UserName);
        if (OnAuthCompleteAction != null)
        {
            OnAuthCompleteAction(new LoginResult());
        }
    }

    public void Logout()
    {
        IsLoggedIn = false;
        UserId = null;
        UserName = null;
        AccessToken = null;
        EngineHost.Record("facebook logout");
    }

    /// <summary>
    /// Nothing reaches Facebook here.
    /// </summary>
    public void PostText(string message)
    {
        StartCoroutine(CompletePost(message));
    }

    private IEnumerator CompletePost(string message)
    {
        yield return null;
        postCount++;
        EngineHost.Record("facebook post " + message);
        var result = new FBPostResult(new FBImplementedResult("{\"id\":\"" + UserId + "_" + postCount + "\"}", null));
        if (OnPostingCompleteAction != null)
        {
            OnPostingCompleteAction(result);
        }
    }
}
