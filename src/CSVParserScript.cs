/*
 * Loads a two-column CSV TextAsset into the Records dictionary when the component wakes and
 * exposes the most recently awoken instance through the static Instance; SetText fills a UI Text
 * from Localize.GetWord using the GameObject's name as the key.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CSVParserScript : MonoBehaviour {
    private static CSVParserScript csvparserInstance;
	// The TextAsset which represents our .csv file
	public TextAsset csvFile;
	// Records
	public Dictionary<string, string> Records = new Dictionary<string, string>();
    string fileData;

    public CSVParserScript() { }
    
    public static CSVParserScript Instance
    {
        get { return csvparserInstance; }
    }

	void Awake()
	{	
        csvparserInstance = this;
		ReadCsvFile(string.Empty);
	}
	
	void ReadCsvFile(string filename)
	{
		Records.Clear();
		fileData = csvFile.text;
        // Each row must end with a comma before its line break, since rows split on
        // comma-plus-newline; a plain comma only separates columns, so literal commas in text are
        // written as <comma>.
        string[] row_seperator = { ",\r\n", ",\r", ",\n", "{ENDOFFIRSTROW}"};
        string[] column_seperator = { "," };
        string[] rows = fileData.Split(row_seperator, StringSplitOptions.RemoveEmptyEntries);
        

        foreach (string row in rows)
        {
            string[] cols = row.Split(column_seperator, StringSplitOptions.None);
            if (cols.Length < 1)
            {
                continue;
            }

            string key = cols[0].Trim();
            string en = string.Empty;
            if (cols.Length >= 2)
            {
                en = cols[1].Trim();
            }
            en = en.Replace("<comma>", ",").Replace("/n", "\n");
            // Quoted values longer than two characters lose their outer quotes after doubled
            // quotes collapse, e.g. "a<comma>b" becomes a,b.
            if (en.StartsWith("\"") && en.EndsWith("\"") && en.Length > 2)
            {
                en = en.Replace("\"\"", "\"");
                en = en.Substring(1, en.Length - 2);
            }

            // Add throws on a repeated key, which stops parsing and leaves the later rows out of
            // Records.
            Records.Add(key, en);

        }
	}


    public void SetText(GameObject obj)
    {
        if (obj == null)
        {
            ConsoleLog.LogError("CSVParserScript.SetText, missing obj object");
            return;
        }
        Text txt = obj.GetComponent<Text>();
        if (txt == null)
        {
            ConsoleLog.LogError("CSVParserScript.SetText, missing text object");
            return;
        }

        string id = obj.name;
		txt.text = Localize.GetWord(id, string.Empty);
    }


}
