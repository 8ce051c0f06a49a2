/*
 * One board cell: its tile value, 0 when empty, and its fixed index.
 */
using UnityEngine;

public class Hexagon
{
    public int value;
    public readonly int index;
    public Hexagon(int ind)
    {
        index = ind;
    }
}
