/*
 * Integer enums for achievement type (standard or incremental) and visibility state.
 */
#region Enums

public enum GPAchievementType : int
{
    TYPE_STANDARD = 0,
    TYPE_INCREMENTAL = 1
}

public enum GPAchievementState : int
{
    STATE_UNLOCKED = 0,
    STATE_REVEALED = 1,
    STATE_HIDDEN = 2
}

#endregion
