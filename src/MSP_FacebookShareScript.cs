/*
 * Builds a share message, either for the episode of the current puzzle or asking for help with the
 * selected word's clue, and posts it through SPFacebook. The message is parked in pendingPost, and
 * Post always reads it from there. When no user is logged in, OnAuthComplete is hooked to the
 * login result and posts the message once logged in. Each handler is removed before it is added
 * and again when it fires, so it is subscribed at most once and dropped after its first result.
 * Only the latest message is kept: a second request before the login ends replaces the first.
 */
using Facebook.Unity;

/// <summary>
/// Shares on Facebook through SPFacebook, logging in first when no user is logged in. The screen
/// name and old user id are kept here for the panels that set them.
/// </summary>
public class MSP_FacebookShareScript : CSharpSingleton<MSP_FacebookShareScript>
{
    public string postingScreenName = string.Empty;
    public string oldUserID = string.Empty;

    private string pendingPost;

    public string UserName
    {
        get { return SA_Singleton<SPFacebook>.instance.UserName; }
    }

    public string UserID
    {
        get { return SA_Singleton<SPFacebook>.instance.UserId; }
    }

    public void PostWithAuthCheck_Episode()
    {
        PuzzleMetadata episode = PuzzleStateService.CurrentPuzzleMetadata;
        PostWithAuthCheck("I just completed " + episode.FormatedName + " of " + PuzzleCategoryManager.Instance.GetSeasonTitle(episode.SeasonID) + "!");
    }

    public void PostWithAuthCheck_Hint()
    {
        GridWord word = GridInteraction.Instance.currentSelectedWord;
        QuationClass clue = XmlParser.Instance.gridquations.Find(q => q.word_id == word.word_id);
        // With clue number 5, horizontal, text "Capital of France" and the word "PARIS", this
        // posts "Can you help me with 5 Across: Capital of France (5 letters)?".
        PostWithAuthCheck("Can you help me with " + clue.number + (clue.IsHorizontal ? " Across" : " Down") + ": " + clue.quation + " (" + word.wordString.Length + " letters)?");
    }

    private void PostWithAuthCheck(string message)
    {
        pendingPost = message;
        if (SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            Post();
            return;
        }
        // The post waits for the login; a cancelled or failed login drops it.
        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= OnAuthComplete;
        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction += OnAuthComplete;
        SA_Singleton<SPFacebook>.instance.Login(true);
    }

    private void OnAuthComplete(ILoginResult result)
    {
        SA_Singleton<SPFacebook>.instance.OnAuthCompleteAction -= OnAuthComplete;
        if (SA_Singleton<SPFacebook>.instance.IsLoggedIn)
        {
            Post();
        }
    }

    private void Post()
    {
        SA_Singleton<SPFacebook>.instance.OnPostingCompleteAction -= OnPostingComplete;
        SA_Singleton<SPFacebook>.instance.OnPostingCompleteAction += OnPostingComplete;
        SA_Singleton<SPFacebook>.instance.PostText(pendingPost);
    }

    private void OnPostingComplete(FBPostResult result)
    {
        SA_Singleton<SPFacebook>.instance.OnPostingCompleteAction -= OnPostingComplete;
        // The outcome is only logged; nothing reports it back to the panel that asked for the
        // post.
        ConsoleLog.Log("Facebook post " + (result.IsSucceeded ? "done: " + result.PostId : "failed"));
    }
}
