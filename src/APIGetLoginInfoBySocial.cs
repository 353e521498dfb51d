/*
 * Looks up a player's login info from a social account. The constructor stores the platform,
 * social id and token, and Send turns them into GET query parameters on the game API server. The
 * JSON reply is parsed into APIResponse, which holds the player data and a login token.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class APIGetLoginInfoBySocial : BaseAPI
{
    public APIGetLoginInfoBySocial(string platform, string social_id, string social_token)
    {
        Parameter = new APIParameter();		
        Parameter.platform = platform;
        Parameter.social_id = social_id;
        Parameter.social_token = social_token;
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/GetLoginInfoBySocial";
        }
    }

    public APIParameter Parameter { get; private set; }

    public APIResponse Response { get; private set; }

    protected override void ParseResonse(string response)
    {
        Response = JsonUtility.FromJson<APIResponse>(response);
    }

    public override Coroutine Send(Action callback)
    {
        // These keys are the query names the request carries. Get URL-escapes each value, so
        // tokens containing reserved characters such as & or = still arrive intact.
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("platform", Parameter.platform);
        parameters.Add("social_id", Parameter.social_id);
        parameters.Add("social_token", Parameter.social_token);
        return Get(parameters, callback);
    }

    [Serializable]
    public class APIParameter
    {
        public string platform;
		public string social_id;
		public string social_token;
    }

    [Serializable]
    public class APIResponse
    {
        public PlayerData player;
        public string login_token;
    }
}
