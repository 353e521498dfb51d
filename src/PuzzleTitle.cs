/*
 * Serializable record of a subcategory within a category, with its images and season count.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleTitle
{
    public string CategoryID;
    public string SubCategoryID;
    public string SubCategoryName;
    public string Backgroundimg;
    
    public string icon_img;
    
    public int season_count;
}
