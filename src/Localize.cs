/// <summary>
/// Looks a key up in the CSV parser's records. If the key is absent, it logs a warning and falls
/// back to defaultValue. A null result becomes an empty string, so the method never returns null.
/// </summary>
public class Localize
{
    public static string GetWord (string key, string defaultValue = null)
    {
        string word = defaultValue;
        var records = CSVParserScript.Instance.Records;

        if ( records.ContainsKey(key) )
        {
            word = records[key];
        } 
        else 
        {
            ConsoleLog.LogWarning("Missing Localization Key: " + key);
        }

        if ( word == null )
        {
            word = string.Empty;
        }
        return word;
    }
}
