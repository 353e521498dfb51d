/*
 * Strips all leading and trailing double quotes, or splits a string on one character.
 */
using UnityEngine;

public class Utility{

    public static string TrimDoubleQuote(string str)
    {
        return str.Trim('"');
    }

    public static string[] GetArray(string dataString, char seperator)
    {
        return dataString.Split(seperator);
    }
}
