/*
 * Minimal IResult built from a raw result string and an error text; Cancelled is always false, and
 * only the constructor sets values.
 */
using Facebook.Unity;
using System.Collections.Generic;

public class FBImplementedResult : IResult {
	
	public FBImplementedResult(string rawResult, string error)
	{
		this.RawResult = rawResult;
		this.Error = error;
		this.Cancelled = false;
	}
	
	public bool Cancelled { get; private set; }
	public string Error { get; private set; }
	public string RawResult { get; private set; }
	public IDictionary<string, object> ResultDictionary { get; private set; }
}
