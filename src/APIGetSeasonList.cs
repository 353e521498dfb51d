/*
 * Requests the CMS server's season-list route for one title and keeps the JsonUtility-parsed reply
 * as a success string plus PuzzleTitleSeason entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class APIGetSeasonList : BaseAPI
{
    string titleId;
    public APIGetSeasonList(string titleId)
    {
        this.titleId = titleId;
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
            return "/api/get_season_list";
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
        // The constructor's titleId is sent under the key SubCategoryID; a new dictionary is built
        // on each Send.
        parameters.Add("SubCategoryID", titleId);
        return Get(parameters, callback);
    }

    [Serializable]
    public class APIResponse
    {
        public string success;
        public List<PuzzleTitleSeason> Data;
    }
}
