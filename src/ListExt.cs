/*
 * Adds a value to a list only when Contains finds no equal element already there.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class ListExt
{
    public static void AddIfNotExist<T>(this List<T> list, T value)
    {
        if (!list.Contains(value))
        {
            list.Add(value);
        }
    }
}
