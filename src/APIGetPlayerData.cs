/*
 * Fetches the current player's context with a parameterless GET to a route under /api/secured on
 * the game API server, and parses the JSON reply into PlayerContext.
 */
using System;
using UnityEngine;

public class APIGetPlayerData : BaseAPI
{
    public APIGetPlayerData()
    {
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/secured/GetPlayerData";
        }
    }

    public PlayerContext Response { get; private set; }

    protected override void ParseResonse(string response)
    {
        Response = JsonUtility.FromJson<PlayerContext>(response);
    }

    public override Coroutine Send(Action callback)
    {
        return Get(null, callback);
    }
}
