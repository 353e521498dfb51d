/// <summary>
/// Collects the names of analytics custom events as string constants, where each value is an
/// English sentence describing a player action and that sentence is itself the name handed to
/// UnityAnalyticManagerScript.SetAnalyticCustomEvent, as CellScript, WelcomePanelScript and
/// UnityAdsManager do. A few values carry a {0} slot that string.Format fills before sending, for
/// example watch_ads_common with a panel name in UnityAdsManager.WatchAd. Because the text is the
/// event's identity, editing a value, even its spacing or punctuation, starts a new event rather
/// than renaming the old one.
/// </summary>
public class ANALYTIC_EVENT_NAMES
{
    public const string install_facebook = "Player's first time playing, they choose to login via Facebook.";
    /// <summary>
    /// The trailing space is part of the event name; trimming it would record guest installs under
    /// a different event than before.
    /// </summary>
    public const string install_guest = "Player's first time playing, they choose to login via guest. ";
    public const string main_promotion_tap = "On the main page, the player taps the promoted product at the top.";
    public const string main_store_tap = "On the main page, when players go to the store.";
    public const string main_daily_tap = "On the main page, when players tap the daily.";
    public const string main_mypuzzles = "People tap the my puzzles button from the main menu.";
    public const string daily_popup_button_puzzle_tap = "In the popup from the main page daily, the player agrees to watch the ad and play the daily.";
    public const string daily_popup_button_subscribe_tap = "In the popup from the main page daily, the player taps the subscription button for the daily.";
    public const string subscription_annual_tap = "In the subscription model popup, tracks taps on annual (1 year) option.";
    public const string subscription_biannual_tap = "In the subscription model popup, tracks taps on biannual (6 month) option.";
    public const string subscription_month_tap = "In the subscription model popup, tracks taps on monthly option.";
    public const string subscription_cancel_tap = "In the subscription model popup, tracks taps on the cancel button (top right).";
    public const string settings_tap = "Player taps the settings button. Can occur from multiple screens.";
    public const string settings_mute = "Player taps the mute button in settings.";
    public const string setting_max = "Player taps the max button in settings.";
    public const string settings_restorepurchase = "Player taps restore purchase button in settings.";
    public const string settings_loginfacebook = "Player taps to login to facebook.";
    public const string settings_logoutfacebook = "Player taps to logout of facebook.";
    public const string settings_subscription = "Player taps subscription button in settings.";
    public const string puzzle_completion = "Players completes the puzzle correctly.";
    public const string puzzle_completion_title = "Player completes a puzzle, and this returns the puzzle that was completed.";
    public const string puzzle_hints = "Player taps the hint button.";
    public const string puzzle_tile_remove = "Player taps a tile on a selected word to remove a tile.";
    public const string puzzle_tile_placement = "Player taps a tile to place it in a word.";
    public const string hints_1tile = "Player taps 1 tile hint.";
    public const string hints_3tile = "Player taps 3 tile hint.";
    public const string hints_askafriend = "Player taps ask a friend hint.";
    public const string hints_cancel = "Player taps cancel on hint screen.";
    public const string store_walkingdead = "Player taps the walking dead in store.";
    public const string store_bigbangtheory = "Player taps big bang theory in store.";
    public const string store_gameofthrones = "Player taps game of thrones in store.";
    public const string store_strangerthings = "Player taps stranger things in store.";
	/// <summary>
	/// Format template whose {0} slot takes the chosen store item, so it must go through
	/// string.Format; sent unformatted, the literal braces become part of the event name.
	/// </summary>
	public const string store_choice_event = "Player taps {0} in store";
    public const string store_walkingdead_subscription = "Player taps subscription button from walking dead area. ";
    public const string store_bigbangtheory_subscription = "Player taps subscription button from bigbangtheory area.";
    public const string store_gameofthrones_subscription = "Player taps subscription button from game of thrones area.";
    public const string store_strangerthings_subscription = "Player taps subscription button from stranger things area.";
    public const string store_back = "Player taps back button from tv show categories.";
    public const string store_mypuzzles = "People tap my puzzles from store area.";
	public const string main_resume = "People tap the resume button from main.";
    public const string mypuzzles_walkingdead = "Player taps walking dead in their puzzles.";
    public const string mypuzzles_bigbangtheory = "Player taps big bang theory in their puzzles.";
    public const string mypuzzles_strangerthings = "Player taps Stranger things in their puzzles.";
    public const string mypuzzles_gameofthrones = "Player taps game of thrones in their puzzles.";
	/// <summary>
	/// Format template for the my-puzzles list, filled the same way as store_choice_event.
	/// </summary>
	public const string mypuzzled_choice_event = "Player taps {0} in their puzzles";
    /// <summary>
    /// Event names for the three ticket pack purchases; the value text, not the constant name, is
    /// what analytics receives.
    /// </summary>
    public const string season_passes_3x = "Player purchases 3 Ticket Pack.";
    public const string season_passes_11x = "Player purchases 11 Ticket Pack.";
    public const string season_passes_21x = "Player purchases 21 Ticket Pack.";
	/// <summary>
	/// Filled with the name of the panel the ad was requested from; WatchAd formats it with its
	/// namePanel argument, which defaults to an empty string and then gives a name ending in "from
	/// ".
	/// </summary>
	public const string watch_ads_common = "Player agrees to Watch Ads, from {0}";
	/// <summary>
	/// Template whose {0} takes an ad result; if formatted with ShowResult.Finished, for example,
	/// the name reads "Player finished watching Ads, with result Finished".
	/// </summary>
	public const string finished_watch_ads = "Player finished watching Ads, with result {0}";
	/// <summary>
	/// Both skip templates take the source panel in {0}; the bracketed suffix is what tells the two
	/// skip reasons apart in reports.
	/// </summary>
	public const string ads_not_loaded_skipped = "Player skip ads watching from {0} (ads not loaded).";
	public const string ads_watched_skipped = "Player skip ads watching from {0} (puzzle unlocked).";

}
