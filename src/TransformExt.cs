/*
 * Destroys every child GameObject of a transform.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TransformExt
{
    public static void ClearChildren(this Transform transform)
    {
        // Children are copied into a list first, so no destruction happens inside the transform's
        // own enumeration.
        List<Transform> children = new List<Transform>();

        foreach (Transform child in transform)
        {
            children.Add(child);
        }

        foreach (Transform child in children)
        {
            Object.Destroy(child.gameObject);
        }
    }
}
