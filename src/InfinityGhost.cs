using UnityEngine;

/// <summary>
/// A tester's device is a ghost when its PlayerPrefs carry the flag; nothing in the game sets it.
/// </summary>
public static class InfinityGhost
{
    private const string ghostKey = "InfinityGhost";

    public static bool IsGhost
    {
        get { return PlayerPrefs.GetInt(ghostKey, 0) == 1; }
    }
}
