/*
 * Fetches remote configuration from GameConfig.remoteConfigServer instead of the game API server.
 * The reply is parsed into APIResponse, which holds server addresses, first-time content ids, text
 * links and a maintenance flag.
 */
using System;
using UnityEngine;

public class APIGetRemoteConfig : BaseAPI
{
    public APIGetRemoteConfig()
    {
    }

    protected override string ServerUrl
    {
        get
        {
            return GameConfig.remoteConfigServer;
        }
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/remoteconfig/prod-0-0-0";
        }
    }

    /// <summary>
    /// Returning true makes BaseAPI pass a skip flag for the maintenance check to RequestManager,
    /// and the reply itself carries the maintenance field.
    /// </summary>
    protected override bool SkipMaintenanceCheck
    {
        get
        {
            return true;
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
        public string configversion;
        public string cmsserver;
        public string gameserver;
        public string firstTimeCategory;
        public string firstTimeTitle;
        public string firstTimeSeason;
        public string firstTimePuzzle;
        public string privacyTextUrl;
        public string termsTextUrl;
        public bool maintenance;
    }
}
