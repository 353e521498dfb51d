/// <summary>
/// Holds a success flag and a response string fixed at construction, plus a freely settable SDK
/// result field.
/// </summary>
public class FB_APIResult {

	bool _IsSucceeded = false;

	public Facebook.Unity.IResult Unity_FB_Result = null;

	string _data =  string.Empty;


	public FB_APIResult (bool IsResSucceeded,string resData) {
	
		_IsSucceeded = IsResSucceeded;
		_data = resData;
	
	}
	
	public bool IsSucceeded {
		get {
			return _IsSucceeded;
		}
	}
	
	public string responce {
		get {
			return _data;
		}
	}
}
