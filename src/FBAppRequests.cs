/*
 * Facebook app request action types, and pending or deleted request states.
 */
using UnityEngine;

#region Enums

public enum FBAppRequestActionType : int
{
    Send = 0,
    AskFor = 1,
    Turn = 2,
    Undefined = 3
}

public enum FBAppRequestState : int
{
    Pending = 0,
    Deleted = 1
}

#endregion
