/*
 * Wraps an SDK post result and reads the post id from its JSON reply; IsSucceeded is true only
 * when Error is null and the id was read.
 */
using UnityEngine;
using ANMiniJSON;
using Facebook.Unity;
using System.Collections.Generic;

public class  FBPostResult  {

	IResult _Result  = null;
	bool _IsSucceeded = false;
	string _PostId = string.Empty;


	public FBPostResult (IResult r) {
		_Result = r;

		if(_Result.Error == null) {
			try {
				// Any exception here (for example, a reply that is not a JSON object or has no
				// "id" key) is logged and leaves IsSucceeded false; {"id":"12_34"} gives PostId
				// "12_34".
				Dictionary<string, object> res = Json.Deserialize(_Result.RawResult) as Dictionary<string, object>;
				_PostId = System.Convert.ToString(res["id"]);
			
				_IsSucceeded = true;
			} catch(System.Exception ex) {
				Debug.Log(ex.Message);
			}

			// Runs whenever Error is null, even if the parsing above failed.
			SA_StatusBar.text = "Posting complete";
		} else {
			_IsSucceeded = false;
		}
	}


	//--------------------------------------
	// GET / SET
	//--------------------------------------

	public IResult Result {
		get {
			return _Result;
		}
	}

	public string PostId {
		get {
			return _PostId;
		}
	}

	public bool IsSucceeded {
		get {
			return _IsSucceeded;
		}
	}
}
