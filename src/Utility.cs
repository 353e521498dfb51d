using UnityEngine;

public class Utility{

    /// <summary>
    /// Only leading and trailing quotes are removed; inner ones stay.
    /// </summary>
    public static string TrimDoubleQuote(string str)
    {
        return str.ToString().Trim('"');
    }

    public static string[] GetArray(string dataString, char seperator)
    {
        string[] data = dataString.Split(seperator);
        return data;
    }
}
