/*
 * A serializable pair of a category id and its display name.
 */
using System;
using UnityEngine;

[Serializable]
public class PuzzleCategory
{
    public string CategoryID;
    public string CategoryName;
}
