/*
 * Links a social account to the logged-in player by posting the login token, social platform, id,
 * access token and force_link as JSON to a route under /api/secured. No reply body is parsed, so
 * only Success and Error report the outcome.
 */
using System;
using UnityEngine;

public class APILinkSocial : BaseAPI
{
    public APILinkSocial(string login_token, string social_platform, string social_id, string social_access_token, bool force_link)
    {
        Parameter = new APIParameter();
        Parameter.login_token = login_token;		
        Parameter.social_platform = social_platform;
        Parameter.social_id = social_id;
        Parameter.social_access_token = social_access_token;
        Parameter.force_link = force_link;
    }

    protected override string APIRoute
    {
        get
        {
            return "/api/secured/LinkSocial";
        }
    }

    public APIParameter Parameter { get; private set; }

    public override Coroutine Send(Action callback)
    {
        return Post(Parameter, callback);
    }

    [Serializable]
    public class APIParameter
    {
        public string login_token;
        public string social_platform;
        public string social_id;
        public string social_access_token;
        public bool force_link;
    }
}
