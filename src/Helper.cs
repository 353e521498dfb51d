/*
 * Static helpers for Unity grid-based lists: clear a grid's items, count its active children, and
 * size a scroll content rect to fit them. SetGridHeight uses GetActiveChildLength when no count is
 * given.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Xml.Serialization;
using UnityEngine.SceneManagement;

public class Helper : MonoBehaviour
{
    public static void ClearOldListItems(GridLayoutGroup gridLayout)
    {
        var list = gridLayout.GetComponentsInChildren<RectTransform>(true);
        // Destroy is deferred to end of frame, so detaching first makes childCount zero at once
        // for any rebuild in the same frame.
        gridLayout.transform.DetachChildren();
        // Starts at 1 because index 0 is the grid's own RectTransform, which must survive.
        for (int i = 1; i < list.Length; i++)
        {
            Destroy(list[i].gameObject);
        }
    }

    public static int GetActiveChildLength(GridLayoutGroup gridLayout)
    {
        int totalActiveChilds = 0;
        for (int i = 0; i < gridLayout.transform.childCount; i++)
        {
            if (gridLayout.transform.GetChild(i).gameObject.activeSelf)
            {
                totalActiveChilds = totalActiveChilds + 1;
            }
        }
        return totalActiveChilds;

    }


    public static void SetGridHeight(GridLayoutGroup gridLayout, RectTransform scrollableContent, int activeChilds = -1)
    {
        // -1 means no count was supplied, so active children are counted now.
        if(activeChilds == -1)
        {
            activeChilds = GetActiveChildLength(gridLayout);
        }

        // Resets the y position to 0, scrolling the list back to its start.
        scrollableContent.anchoredPosition3D = new Vector3(scrollableContent.anchoredPosition3D.x, 0, scrollableContent.anchoredPosition3D.z);
        // Reserves one extra row, e.g. 3 children, cell 100, spacing 10, padding 20+20: 4*100 +
        // 4*10 + 40 = 480.
        var minimunHeight = ((activeChilds + 1) * (gridLayout.cellSize.y)) + ((activeChilds + 1) * (gridLayout.spacing.y)) + gridLayout.padding.top + gridLayout.padding.bottom;
        scrollableContent.sizeDelta = new Vector2(scrollableContent.rect.width, minimunHeight);
    }

}
