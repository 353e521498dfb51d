/*
 * Game request kinds: a gift is 1 and a wish is 2, with no member at 0.
 */
#region Enums

public enum GPGameRequestType : int
{
    TYPE_GIFT = 1,
    TYPE_WISH = 2
}

#endregion
