/*
 * Leaderboard collection scope: GLOBAL is 0 and FRIENDS is 1.
 */
#region Enums

public enum GPCollectionType : int
{
    GLOBAL = 0,
    FRIENDS = 1
}

#endregion
