/*
 * Fetches the day's puzzles from GameConfig.CMSServer with a parameterless GET, and parses the
 * reply into a PuzzleMetadata array plus success and refreshTime strings.
 */
using System;
using UnityEngine;

public class APIGetTodayPuzzles : BaseAPI
{
    public APIGetTodayPuzzles()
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
            return "/api/get_today_puzzles";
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

    [Serializable]
    public class APIResponse
    {
        public string success;
        public PuzzleMetadata[] puzzles;
        /// <summary>
        /// This value is kept as the string the server sent, with no conversion here.
        /// </summary>
        public string refreshTime;
    }
}
