public class Localize
{
    /// <summary>
    /// Returns the record for key. A missing key logs a warning and returns defaultValue, or an
    /// empty string if defaultValue is null.
    /// </summary>
    public static string GetWord (string key, string defaultValue = null)
    {
        string resList = defaultValue;
        var localize = CSVParserScript.Instance.Records;

        if ( localize.ContainsKey(key) )
        {
            resList = localize[key].ToString();
        } 
        else 
        {
            ConsoleLog.LogWarning("Missing Localization Key: " + key);
        }

        if ( resList == null )
        {
            resList = string.Empty;
        }
        return resList;
    }
}
