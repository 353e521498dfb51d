/*
 * Logs a player in by posting APIParameter as JSON to the login route, and parses the reply into
 * the player's data and a login token.
 */
using System;
using UnityEngine;

public class APILogin : BaseAPI
{
    public APILogin(string player_id, string login_token, string old_player_id, string old_login_token)
    {
        Parameter = new APIParameter();
        // The request counts as a new player when either the id or the token is null or empty. For
        // example, an id paired with an empty token still sends new_player true.
        Parameter.new_player = string.IsNullOrEmpty(player_id) || string.IsNullOrEmpty(login_token);
        Parameter.old_player_id = old_player_id;
        Parameter.old_login_token = old_login_token;

        // Current credentials are copied only for returning players. A new-player request leaves
        // player_id and login_token null but still carries the old id and token.
        if (!Parameter.new_player)
        {
            Parameter.player_id = player_id;
            Parameter.login_token = login_token;
        }
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/Login";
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
        return Post(Parameter, callback);
    }

    [Serializable]
    public class APIParameter
    {
        public string player_id;
        public string login_token;
        public bool new_player;
        public bool social_passthrough;
        public string old_player_id;
        public string old_login_token;
    }

    [Serializable]
    public class APIResponse
    {
        public PlayerData player;
        public string login_token;
    }
}
