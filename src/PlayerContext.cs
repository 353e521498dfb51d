using System;
using System.Collections.Generic;

/// <summary>
/// Player context to be saved in a SECURE local storage
/// </summary>
[Serializable]
public class PlayerContext
{
    public PlayerData player = new PlayerData();
    public string subscription = null;
    public List<string> puzzles = new List<string>();
    public List<string> seasons = new List<string>();
    public List<string> freeseasons = new List<string>();
    public List<string> parent_categories = new List<string>();
    public List<string> parent_titles = new List<string>();
    public List<string> parent_seasons = new List<string>();
    public string social_id;

    /// <summary>
    /// Both null and an empty string mean not subscribed.
    /// </summary>
    public bool IsSubscribed => !string.IsNullOrEmpty(subscription);
}

/// <summary>
/// Player data with api to be saved in PlayerPref
/// </summary>
[Serializable]
public class PlayerData
{
    public string player_id;
    public Balance balance = new Balance();
    public int puzzles_update_time; // time updated puzzle list

}

[Serializable]
public class Balance
{
    /// <summary>
    /// ToString formats this as "[Balance] 3" when the value is 3.
    /// </summary>
    public int season_pass; // user games balance

    public override string ToString()
    {
        return string.Format("[Balance] {0}", season_pass);
    }
}
