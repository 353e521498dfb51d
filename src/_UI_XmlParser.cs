/*
 * Parses crossword XML into _UI_GridCell records in gridCells. It reads the file path when one is
 * given and the assigned TextAsset otherwise, and each call clears the list first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class _UI_XmlParser : MonoBehaviour
{
    private static _UI_XmlParser xmlparserInstance;
    public TextAsset xmlFile;

    public List<_UI_GridCell> gridCells;

    public static _UI_XmlParser Instance
    {
        get
        {
            return xmlparserInstance;
        }
    }

    // Use this for initialization
    void Awake()
    {
        xmlparserInstance = this;
        this.gridCells = new List<_UI_GridCell>();
    }

    public void BreackDownXml(string xmlFilePath = "")
    {
        this.gridCells.Clear();
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, external DTDs and entities are not fetched while loading.
        xmlDoc.XmlResolver = null;
        if (!string.IsNullOrEmpty (xmlFilePath)) {
            xmlDoc.LoadXml (System.IO.File.ReadAllText(xmlFilePath));
        } else {
            xmlDoc.LoadXml (this.xmlFile.text);
        }
        
        // Every cell element anywhere in the document is read, and a missing or non-numeric x or y
        // makes parsing throw. For <cell x="2" y="5" type="block"/> the result is col 2, row 5, an
        // empty solution and number, and no letter.
        XmlNodeList gridcellNodeList = xmlDoc.GetElementsByTagName("cell");
        foreach (XmlNode cell in gridcellNodeList)
        {
            _UI_GridCell gridCell = new _UI_GridCell();
            gridCell.coordinates.col = int.Parse(cell.Attributes["x"].Value);
            gridCell.coordinates.row = int.Parse(cell.Attributes["y"].Value);
            if (cell.Attributes["solution"] != null)
            {
                gridCell.characterText = "" + cell.Attributes["solution"].Value;
            }
            else
            {
                gridCell.characterText = "";
            }
            
            if (cell.Attributes["number"] != null)
            {
                gridCell.number = "" + cell.Attributes["number"].Value;
            }
            else
            {
                gridCell.number = "";
            }
            
            // Only type="block" marks a cell without a letter; any other type, or no type, counts
            // as a letter cell.
            if (cell.Attributes["type"] != null && cell.Attributes["type"].Value == "block")
            {
                gridCell.IsContainLetter = false;
            }
            else
            {
                gridCell.IsContainLetter = true;
            }

            gridCell.inputText = "";
            gridCells.Add(gridCell);
        }
    }
}
