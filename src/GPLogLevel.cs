/*
 * Log severity levels, rising from VERBOSE = 0 to ERROR = 3.
 */
#region Enums

public enum GPLogLevel : int
{
    VERBOSE = 0,
    INFO = 1,
    WARNING = 2,
    ERROR = 3
}

#endregion
