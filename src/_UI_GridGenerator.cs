/*
 * Builds a miniature crossword grid under a given GridLayoutGroup object. BuildGrid stores the
 * target, then CreateCells has _UI_XmlParser parse the XML and adds one cell prefab per parsed
 * cell, in document order.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class _UI_GridGenerator : MonoBehaviour
{
    GridLayoutGroup gridGroup;
    GameObject parentObj;

    public GameObject cellPrefab;
    public List<_UI_GridCell> gridcellList;
    public static _UI_GridGenerator Instance;

    void Awake()
    {
        Instance = this;
    }

    void CreateCells(string name)
    {
        _UI_XmlParser.Instance.BreackDownXml(name);
        // gridGroup and parentObj refer to the same object, so this squares the cells to their
        // current width: a 40 by 60 size becomes 40 by 40.
        float width = parentObj.GetComponent<GridLayoutGroup>().cellSize.x;
        gridGroup.cellSize = new Vector2(width,width);
        
        gridcellList = _UI_XmlParser.Instance.gridCells;
        GameObject box = null;
        
        foreach (_UI_GridCell gridCell in gridcellList)
        {
            box = Instantiate(cellPrefab);
            box.transform.SetParent(parentObj.transform);
            box.transform.localScale = Vector3.one;
            
            // Block cells keep their slot in the layout but have their image hidden.
            if (!gridCell.IsContainLetter)
                box.GetComponent<Image>().enabled = false;
        }
    }

    public void BuildGrid(string xmlName, GameObject gridBackground) {
        gridGroup = gridBackground.GetComponent<GridLayoutGroup> ();
        parentObj = gridBackground;
        CreateCells (xmlName);
    }
}

public class _UI_GridCell
{
    public IntVectore2 coordinates;
    public string characterText;
    public string number;
    public string inputText;
    public bool IsContainLetter;
}
