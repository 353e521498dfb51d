/*
 * Serializable record of one season of a subcategory, with its name, image, ordering value and
 * episode count.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleTitleSeason
{
    public string CategoryID;
    public string SubCategoryID;
    public string SeasonID;

    public string Season_Name;
    public string Season_img;
    
    public string Sequence;
    
    public int Episode_count;
}
