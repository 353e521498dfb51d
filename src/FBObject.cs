/*
 * Holds an object's id, title, type, creation time and image URLs.
 */
using System;
using System.Collections.Generic;

public class FBObject {

	public string 					Id;
	public string 					Title;
	public string 					Type;
	public DateTime					CreatedTime;
	public string                   CreatedTimeString;
	public List<string>             ImageUrls = new List<string>();
	
	public void SetCreatedTime(string time_string) {
		CreatedTimeString = time_string;

		// Throws on null or unparsable input, but CreatedTimeString already holds that input by
		// then.
		CreatedTime = DateTime.Parse(time_string);
	}
	
	public void AddImageUrl(string url) {
		ImageUrls.Add(url);
	}
}
