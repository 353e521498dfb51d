/*
 * Asks GameConfig.CMSServer for the latest completed season, telling it which seasons the player
 * already owns. The reply's Data is parsed into a list of PuzzleTitleSeason entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class APILatestCompletedSeason : BaseAPI
{
    public APILatestCompletedSeason()
    {
    }

    protected override string ServerUrl
    {
        get
        {
            return GameConfig.CMSServer;
        }
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/latest_completed_season";
        }
    }

    public APIResponse Response { get; private set; }

    protected override void ParseResonse(string response)
    {
        Response = JsonUtility.FromJson<APIResponse>(response);
    }

    public override Coroutine Send(Action callback)
    {
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        // Reads the owned seasons from PlayerService at send time and joins them with commas, so
        // seasons A and B become "A,B". The player must already be loaded when Send is called.
        parameters.Add("ownedseasons", StringExt.Join(CSharpSingleton<PlayerService>.Instance.Player.seasons, ","));
        return Get(parameters, callback);
    }

    [Serializable]
    public class APIResponse
    {
        public string success;
        public List<PuzzleTitleSeason> Data;
    }
}
