/*
 * Fetches remote config at startup and applies it to GameConfig. On success the response is also
 * cached as JSON in PlayerPrefs; on failure the cached copy, if any, is applied instead. Loaded
 * becomes true either way.
 */
using UnityEngine;
using System.Collections;

public class RemoteConfigService : CSharpSingleton<RemoteConfigService>
{
	const string cachedConfigKey = "remoteConfig";
    bool isMaintenance;

	public bool Loaded{ get; private set; }
	/// <summary>
	/// Maintenance never applies to ghost sessions.
	/// </summary>
	public bool IsMaintenance { get { return isMaintenance && !InfinityGhost.IsGhost; } }

	public IEnumerator FetchConfig()
	{
		ConsoleLog.Log("RemoteConfigService.FetchConfig, Request Start");

		APIGetRemoteConfig request = new APIGetRemoteConfig();
		yield return request.Send();

		if (request.Success)
		{
			ConsoleLog.Log("RemoteConfigService.FetchConfig, Request Success");
			ApplyConfig(request.Response);
			SaveConfig(request.Response);

			ConsoleLog.Log("RemoteConfigService.FetchConfig, Remote Value Applied");
		}
        else
        {
			ConsoleLog.Log("RemoteConfigService.FetchConfig, Request Failed");
			ReadCachedConfig();

			ConsoleLog.Log("RemoteConfigService.FetchConfig, Cached Value Applied");
        }

        // Set after both outcomes, including when no cached config existed.
        Loaded = true;
	}

	void ReadCachedConfig()
	{
		var json = PlayerPrefs.GetString(cachedConfigKey);
		if(string.IsNullOrEmpty(json)) return;
		
		var config = JsonUtility.FromJson<APIGetRemoteConfig.APIResponse>(json);
		ApplyConfig(config);
	}

	void SaveConfig(APIGetRemoteConfig.APIResponse config)
	{
		var json = JsonUtility.ToJson(config);
		PlayerPrefs.SetString(cachedConfigKey, json);
	}

    void ApplyConfig(APIGetRemoteConfig.APIResponse config)
    {
        GameConfig.ApplyRemoteConfig(config);

        isMaintenance = config.maintenance;

        // The maintenance screen opens only after the new flag is stored.
        if(IsMaintenance)
            UIManagerScript.Instance.ShowMaintenance();
    }
}
