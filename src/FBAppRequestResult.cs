/*
 * Mutable holder for an app request outcome: the SDK result, a success flag, the request id and
 * the recipients.
 */
using Facebook.Unity;
using System.Collections.Generic;

public class FBAppRequestResult  {
	public IResult Result = null;
	public bool IsSucceeded = false;
	public string ReuqestId = string.Empty;
	public List<string> Recipients =  new List<string>();
}
