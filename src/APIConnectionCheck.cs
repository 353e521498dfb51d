using System;
using UnityEngine;

/// <summary>
/// A cheap CMS request whose only use is telling whether the CMS answers.
/// </summary>
public class APIConnectionCheck : BaseAPI
{
    public APIConnectionCheck()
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
            return "/api/connection_check";
        }
    }

    public override Coroutine Send(Action callback)
    {
        return Get(null, callback);
    }
}
