/*
 * Asks the game API server for its time with a parameterless GET and parses the reply into
 * APIResponse, whose single field game_time is an integer.
 */
using System;
using UnityEngine;

public class APIGetServerTime : BaseAPI
{
    public APIGetServerTime()
    {
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/GetServerTime";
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
        /// <summary>
        /// JsonUtility fills this only from a JSON key of exactly this name.
        /// </summary>
        public int game_time;
    }
}
