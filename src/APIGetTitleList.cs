/*
 * Fetches the subcategory list for one category from GameConfig.CMSServer. The constructor keeps
 * the category id, Send passes it as the CategoryID query parameter, and the reply's Data is
 * parsed into a list of PuzzleTitle entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class APIGetTitleList : BaseAPI
{
    string categoryId;
    public APIGetTitleList(string categoryId)
    {
        this.categoryId = categoryId;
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
            return "/api/get_subcategory_list";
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
        parameters.Add("CategoryID", categoryId);
        return Get(parameters, callback);
    }

    [Serializable]
    public class APIResponse
    {
        public string success;
        /// <summary>
        /// This field is capitalized to match the JSON key, because JsonUtility maps fields by
        /// exact name.
        /// </summary>
        public List<PuzzleTitle> Data;
    }
}
