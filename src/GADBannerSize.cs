/*
 * Banner size kinds numbered one after another from BANNER = 1, so MEDIUM_RECTANGLE is 5.
 */
using UnityEngine;

#region Enums

public enum GADBannerSize : int
{
  BANNER = 1,
  SMART_BANNER,
  FULL_BANNER,
  LEADERBOARD,
  MEDIUM_RECTANGLE
}

#endregion
