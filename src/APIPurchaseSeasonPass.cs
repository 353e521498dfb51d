/*
 * Posts a store receipt and its platform as JSON to a route under /api/secured that buys a season
 * pass. The reply is parsed into success and an integer season_pass.
 */
using System;
using UnityEngine;

public class APIPurchaseSeasonPass : BaseAPI
{
	public APIPurchaseSeasonPass(string platform, string receipt, string product_id)
	{
		// Only platform and receipt go into the posted body.
		Parameter = new APIParameter();
		Parameter.platform = platform;
		Parameter.receipt = receipt;
	}

	protected override string APIRoute
	{
		get
		{
			return "/api/secured/PurchaseSeasonPass";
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
		public string platform;
		public string receipt;
	}

	[Serializable]
	public class APIResponse
	{
		public bool success;
		public int season_pass;
	}
}
