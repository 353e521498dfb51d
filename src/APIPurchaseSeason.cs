/*
 * Buys one season by posting the category id and the season's subcategory and season ids to a
 * route under /api/secured. The reply is parsed into success, a season_pass integer, the purchased
 * season and an update time.
 */
using System;
using UnityEngine;

public class APIPurchaseSeason : BaseAPI
{
	public APIPurchaseSeason(string category_id, PuzzleTitleSeason season)
	{
		Parameter = new APIParameter();
		Parameter.category_id = category_id;
		// The season argument must be non-null, because its fields are read here.
		Parameter.subcategory_id = season.SubCategoryID;
		Parameter.purchasing_season = season.SeasonID;
	}

	protected override string APIRoute
	{
		get
		{
			return "/api/secured/PurchaseSeason";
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
		public string category_id;
		public string subcategory_id;
		public string purchasing_season;
	}

	[Serializable]
	public class APIResponse
	{
		public bool success;
		public int season_pass;
		public string purchased_season;
		public int puzzles_update_time;
	}
}
