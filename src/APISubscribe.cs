/*
 * Posts a store receipt and platform as JSON to the subscribe route under /api/secured, and parses
 * success and a subscription string from the reply.
 */
using System;
using UnityEngine;

public class APISubscribe : BaseAPI
{
	public APISubscribe(string platform, string receipt, string product_id)
	{
		Parameter = new APIParameter();
		Parameter.platform = platform;
		// The posted body holds just these two fields, because APIParameter declares no others.
		Parameter.receipt = receipt;
	}

	protected override string APIRoute
	{
		get
		{
			return "/api/secured/Subscribe";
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
		public string subscription;
	}
}
