/*
 * Unlocks one of the day's puzzles by posting its id to a route under /api/secured. The reply
 * echoes the puzzle's id, category, subcategory and season ids along with success and an update
 * time.
 */
using System;
using UnityEngine;

public class APIUnlockToday : BaseAPI
{
	public APIUnlockToday(string puzzle_id)
	{
		Parameter = new APIParameter();
		Parameter.puzzle_id = puzzle_id;
	}

	protected override string APIRoute
	{
		get
		{
			return "/api/secured/UnlockToday";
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
		public string puzzle_id;
	}

	[Serializable]
	public class APIResponse
	{
		public bool success;
		public string puzzle_id;
        public string category_id;
        public string subcategory_id;
        public string season_id;
		/// <summary>
		/// This integer is read from the JSON number with the same name.
		/// </summary>
		public int puzzles_update_time;
	}
}
