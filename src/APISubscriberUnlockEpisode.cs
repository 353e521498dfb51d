/*
 * Unlocks one episode for a subscriber by posting the puzzle's id, category, subcategory and
 * season ids to a route under /api/secured.
 */
using System;
using UnityEngine;

public class APISubscriberUnlockEpisode : BaseAPI
{
	public APISubscriberUnlockEpisode(PuzzleMetadata puzzle)
	{
		Parameter = new APIParameter();
		Parameter.puzzle_id = puzzle.ID;
        Parameter.category_id = puzzle.CategoryID;
        Parameter.subcategory_id = puzzle.SubCategoryID;
		Parameter.season_id = puzzle.SeasonID;
	}

	protected override string APIRoute
	{
		get
		{
			return "/api/secured/SubscriberUnlockEpisode";
		}
	}

	public APIParameter Response { get; private set; }

	public APIParameter Parameter { get; private set; }

	protected override void ParseResonse(string response)
	{
		// The reply is read into the same APIParameter type, so success and puzzles_update_time
		// arrive in Response. The copies of those two fields in Parameter keep their defaults and
		// are posted with the ids.
		Response = JsonUtility.FromJson<APIParameter>(response);
	}

	public override Coroutine Send(Action callback)
	{
		return Post(Parameter, callback);
	}

	[Serializable]
	public class APIParameter
	{
		public bool success;
		public string puzzle_id;
        public string category_id;
        public string subcategory_id;
        public string season_id;
		public int puzzles_update_time;
	}
}
