/*
 * Facebook profile picture size names, declared in lowercase in enum order.
 */
using UnityEngine;


public enum FacebookProfileImageSize : int
{
    large,
    normal,
    small,
    square
}
