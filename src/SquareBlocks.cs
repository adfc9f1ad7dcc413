/*
 * Plain holder for a single SquareType value.
 */
using UnityEngine;

public class SquareBlocks
{
    public SquareType block;
}
