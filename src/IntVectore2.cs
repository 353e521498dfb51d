/*
 * A column and row pair of ints, marked serializable.
 */
using System;

[Serializable]
public struct IntVectore2
{
    public int col;
    public int row;

    public IntVectore2(int col, int row)
    {
        this.col = col;
        this.row = row;
    }
}
