/*
 * Requests the CMS server's category-list route with no query parameters and keeps the reply,
 * parsed by JsonUtility, as a success string plus a list of PuzzleCategory entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class APIGetCategoryList : BaseAPI
{
    public APIGetCategoryList()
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
            return "/api/get_category_list";
        }
    }

    public APIResponse Response { get; private set; }

    protected override void ParseResonse(string response)
    {
        Response = JsonUtility.FromJson<APIResponse>(response);
    }

    public override Coroutine Send(Action callback)
    {
        return Get(null, callback);
    }

    /// <summary>
    /// JsonUtility fills fields by exact name, so success and Data must match the reply's keys.
    /// </summary>
    [Serializable]
    public class APIResponse
    {
        public string success;
        public List<PuzzleCategory> Data;
    }
}
