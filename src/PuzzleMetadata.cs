/*
 * Describes one puzzle episode as serialized data, where the id and the file each come from one of
 * two alternative fields. The ID and XMLUrl properties return the first non-empty field of each
 * pair. The raw fields are marked Obsolete so that other code reads them through these properties.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleMetadata
{
    public string CategoryID;
    public string SubCategoryID;
    public string SeasonID;
    public string Sequence;
    
    [Obsolete("don't directly call this")]
    public string PuzzleID;
    [Obsolete("don't directly call this")]
    public string seasonDetailID;
    
    public string ID
    {
        get
        {
            // If PuzzleID is empty, seasonDetailID is returned even if it is empty too.
            if (! string.IsNullOrEmpty(PuzzleID))
            {
                return PuzzleID;
            }

            return seasonDetailID;
        }
    }

    [Obsolete("don't directly call this")] public string Name;

    public string FormatedName
    {
        // Turns each literal two-character "/n" in the stored name into a real line break.
        get { return Name.Replace("/n", "\n"); }
    }

    [Obsolete("don't directly call this")]
    public string filename;
    [Obsolete("don't directly call this")]
    public string xmlfile;
    
    public string XMLUrl
    {
        get
        {
            if (! string.IsNullOrEmpty(filename)) return filename;

            return xmlfile;
        }
    }
    
    public string description;
    public string Backgroundimg;

    public override string ToString()
    {
        // Shows both raw ids next to the resolved ID.
        return string.Format("[PuzzleMetadata: CategoryID={0}, SubCategoryID={1}, SeasonID={2}, Sequence={3}, PuzzleID={4}, seasonDetailID={5}, ID={6}]", CategoryID, SubCategoryID, SeasonID, Sequence, PuzzleID, seasonDetailID, ID);
    }
}
