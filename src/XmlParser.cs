/*
 * Parses a crossword-style XML document into lists of cells, clues and words held on a scene
 * singleton. LoadXmlData discards earlier results and reads every cell element into a GridCell. It
 * then walks each clues element's children in order to build QuationClass entries, and reads every
 * word element into a GridWord with start and end coordinates. A GridWord later expands its start
 * and end into the cells it covers and caches that list. It can also snapshot its keyboard keys as
 * strings.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System.Xml;


using System.IO;
using System;

/// <summary>
/// Holds one grid square read from a cell element; IsContainLetter is false only when the type
/// attribute is block.
/// </summary>
public class GridCell
{
    public IntVectore2 coordinates;
    public string characterText;
    public string number;
    public string inputText;
    public bool IsContainLetter;
}
[Serializable]
public class GridWord
{
    public string word_id;
	public IntVectore2 start_coordinates;
    public IntVectore2 end_coordinates;
    public List<Transform> wordCells;
    public List<GameObject> keyBoardCells;
    public string wordString;
    public bool isChecked;
    public List<GameObject> randomgeneratedKeyboardKey;
    public Dictionary<Transform,GameObject> placedWordCells;
    public bool correctAndLocked;
    public bool allLettersFilled;
    /// <summary>
    /// Filled by the first GetCellPositions call and reused afterwards, so later changes to the
    /// coordinates are not reflected in it.
    /// </summary>
    private List<IntVectore2> positions;
    public string[] keyboardKeys;
    public int hintThreeLettersUseCount;
    /// <summary>
    /// Encodes each key as its anchored x, a slash, its y, an ampersand and its InputKeyboardKey
    /// value; a key at (12.5, -40) holding A becomes "12.5/-40&amp;A". Every entry in keyBoardCells
    /// needs a Button, a RectTransform and an InputKeyboardKey.
    /// </summary>
    public void storekeyboardkeys()
    {
        string[] position = new string[keyBoardCells.Count];
        for (int i = 0; i < position.Length;i++ )
        {
            Button button = keyBoardCells[i].GetComponent<Button>();
            Vector2 pos=button.GetComponent<RectTransform>().anchoredPosition;
            position[i] = pos.x + "/" + pos.y + "&"  +keyBoardCells[i].GetComponent<InputKeyboardKey>().keyValue;
        }
        keyboardKeys = position;
    }
    /// <summary>
    /// Steps from start to end one cell at a time along the rows, the columns or both, producing
    /// the larger of the two spans plus one positions.
    /// </summary>
    public List<IntVectore2> GetCellPositions()
    {
        if (positions != null)
            return positions;

        List<IntVectore2> list = new List<IntVectore2>();

        int r1 = start_coordinates.row;
        int r2 = end_coordinates.row;
        int rows = Mathf.Abs(r2 - r1);
        int rsign = Mathf.CeilToInt(Mathf.Sign(r2 - r1));
        // Mathf.Sign returns 1 for zero, so a zero span needs its step forced to 0.
        if (rows == 0) rsign = 0;

        int c1 = start_coordinates.col;
        int c2 = end_coordinates.col;
        int cols = Mathf.Abs(c2 - c1);
        int csign = Mathf.CeilToInt(Mathf.Sign(c2 - c1));
        if (cols == 0) csign = 0;

        // For example, start row 2 col 3 and end row 2 col 7 give rows 0, cols 4, rsign 0 and
        // csign 1, so five positions run from col 3 to col 7 on row 2.
        for (int t = 0; t <= rows || t <= cols; t++)
        {
            int r = r1 + rsign * t;
            int c = c1 + csign * t;
            // The constructor receives the column first, then the row.
            list.Add(new IntVectore2(c, r));
        }

        positions = list;
        return list;
    }
}
/// <summary>
/// Holds one clue: its text, its number, the word_id it belongs to, and whether it appeared under
/// an Across title.
/// </summary>
public class QuationClass
{
    public string word_id;
    public string number;
    public string formate;
    public string quation;
    public bool IsHorizontal;

}
public class XmlParser : MonoBehaviour
{

    #region private members 	

    private static XmlParser xmlparserInstance;
    TextAsset xmlFile;

    #endregion

    #region public_members

    public List<GridCell> gridCells = new List<GridCell>();
    [SerializeField]
    public List<GridWord> gridWords = new List<GridWord>();
    public List<QuationClass> gridquations = new List<QuationClass>();

    #endregion

    #region accessor functions

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static XmlParser Instance
    {
        get
        {
            return xmlparserInstance;
        }
    }

    #endregion

    #region unity methods

    void Awake()
    {
        xmlparserInstance = this;
    }

    void Start()
    {
    }

    #endregion

    #region public methods

    /// <summary>
    /// Loads the xml data.
    /// </summary>
    /// <param name="filename">Filename.</param>
    public void LoadXmlData(string filename)
    {
		
		
		
        // gridquations is replaced rather than cleared, so a list reference taken before this call
        // keeps the old clues.
        gridCells.Clear();
        gridWords.Clear();
        gridquations = new List<QuationClass>();
        XmlDocument xDoc = new XmlDocument();
        // With no resolver set, external DTDs and entities that the document references are not
        // fetched.
        xDoc.XmlResolver = null;

        if (this.name != string.Empty)
            xDoc.LoadXml(File.ReadAllText(filename));
        else
            xDoc.LoadXml(xmlFile.text);

        XmlNodeList nodeCell = xDoc.GetElementsByTagName("cell");
        XmlNodeList nodeWord = xDoc.GetElementsByTagName("word");
        XmlNodeList nodeclue = xDoc.GetElementsByTagName("clues");

        // x becomes the column and y the row; a missing x or y attribute, or text that is not an
        // integer, throws.
        foreach (XmlNode node in nodeCell)
        {
            GridCell cell = new GridCell();
            cell.coordinates.col = int.Parse(node.Attributes["x"].Value);
            cell.coordinates.row = int.Parse(node.Attributes["y"].Value);
            // An absent solution or number attribute leaves an empty string rather than null.
            if (node.Attributes["solution"] != null)
                cell.characterText = "" + node.Attributes["solution"].Value;
            else
                cell.characterText = "";
            if (node.Attributes["number"] != null)
                cell.number = "" + node.Attributes["number"].Value;
            else
                cell.number = "";
            if (node.Attributes["type"] != null && node.Attributes["type"].Value == "block")
                cell.IsContainLetter = false;
            else
                cell.IsContainLetter = true;

            cell.inputText = "";
            gridCells.Add(cell);
        }
        // isAcross starts false for each clues element; a title child sets it for the clue
        // children that follow, and a title other than Across or Down leaves it unchanged.
        foreach (XmlNode node in nodeclue)
        {
            bool isAcross = false;
            foreach (XmlNode cnode in node.ChildNodes)
            {
                if (cnode.Name == "title")
                {
                    if (cnode.InnerText == "Across")
                    {
                        isAcross = true;
                    }
                    else if (cnode.InnerText == "Down")
                    {
                        isAcross = false;
                    }
                }
                if (cnode.Name == "clue")
                {
                    QuationClass clue = new QuationClass();
                    clue.quation = cnode.InnerText;
                    // A clue without a number or word attribute throws here.
                    clue.number = cnode.Attributes["number"].Value;
                    clue.word_id = cnode.Attributes["word"].Value;
                    clue.IsHorizontal = isAcross;

                    gridquations.Add(clue);
                }

            }
        }
        foreach (XmlNode node in nodeWord)
        {
            GridWord word = new GridWord();
            word.word_id = node.Attributes["id"].Value;

            string sCoordx = node.Attributes["x"].Value;
            string sCoordy = node.Attributes["y"].Value;
            // An x range such as "3-7" fills the column fields, as cell x maps to columns.
            if (sCoordx.Contains("-"))
            {
                string[] coordx = sCoordx.Split(new char[] { '-' });
                word.start_coordinates.col = int.Parse(coordx[0]);
                word.end_coordinates.col = int.Parse(coordx[1]);
                word.start_coordinates.row = int.Parse(sCoordy);
                word.end_coordinates.row = word.start_coordinates.row;
            }
            // A y range such as "2-5" gives a vertical word in a single column; when neither x nor
            // y holds a range, this method assigns no coordinates.
            if (sCoordy.Contains("-"))
            {
                string[] coordy = sCoordy.Split(new char[] { '-' });
                word.start_coordinates.row = int.Parse(coordy[0]);
                word.end_coordinates.row = int.Parse(coordy[1]);
                word.start_coordinates.col = int.Parse(sCoordx);
                word.end_coordinates.col = word.start_coordinates.col;
            }
            // Only these two collections are created here; wordCells and the other lists stay
            // unassigned.
            word.keyBoardCells = new List<GameObject>();
            word.placedWordCells = new Dictionary<Transform, GameObject>();
            gridWords.Add(word);
        }
    }

    #endregion

}
