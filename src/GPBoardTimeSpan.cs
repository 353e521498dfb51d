/*
 * Leaderboard time spans, declared from ALL_TIME = 2 down to TODAY = 0.
 */
#region Enums

public enum GPBoardTimeSpan : int
{
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

#endregion
