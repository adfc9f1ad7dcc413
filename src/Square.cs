using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the board. Row 0 is the top row, so the top neighbour is row - 1.
/// </summary>
public class Square : MonoBehaviour
{
	public const SquareType Blocks = SquareType.GLASS | SquareType.ICE | SquareType.CHAINS | SquareType.SOLIDBLOCK | SquareType.THRIVINGBLOCK;

	public int col;

	public int row;

	public Item item;

	public Item AnimItem;

	public SquareType squareType;

	public SpriteRenderer light;

	private static Square none;

	public Square GetNeighborLeft(bool skipChecking = false)
	{
		return GetNeighbor(-1, 0, skipChecking);
	}

	public Square GetNeighborRight(bool skipChecking = false)
	{
		return GetNeighbor(1, 0, skipChecking);
	}

	public Square GetNeighborTop(bool skipChecking = false)
	{
		return GetNeighbor(0, -1, skipChecking);
	}

	public Square GetNeighborBottom(bool skipChecking = false)
	{
		return GetNeighbor(0, 1, skipChecking);
	}

	/// <summary>
	/// Without skipChecking a missing or None square gives null. With it, a cell off the board still
	/// gives a square of type None placed where that cell would be.
	/// </summary>
	private Square GetNeighbor(int dCol, int dRow, bool skipChecking)
	{
		Square square = LevelManager.instance.GetSquare(col + dCol, row + dRow);
		if (!skipChecking)
		{
			return (square != null && square.squareType != SquareType.None) ? square : null;
		}
		if (square == null)
		{
			if (none == null)
			{
				none = new GameObject("NoneSquare").AddComponent<Square>();
			}
			square = none;
			square.col = col + dCol;
			square.row = row + dRow;
			square.transform.position = transform.position + new Vector3(dCol, -dRow, 0f);
		}
		return square;
	}

	/// <summary>
	/// The pieces of this colour in the row and the column through this square, each line counted
	/// only at 3 or more; this square's piece is included once. Special colours never match.
	/// </summary>
	public List<Item> FindMatches(int color)
	{
		List<Item> list = new List<Item>();
		if (color < 0 || color >= 555)
		{
			return list;
		}
		List<Item> line = GetLine(color, 1, 0);
		if (line.Count >= 2)
		{
			list.AddRange(line);
		}
		line = GetLine(color, 0, 1);
		if (line.Count >= 2)
		{
			list.AddRange(line);
		}
		if (list.Count > 0)
		{
			list.Add(item);
		}
		return list;
	}

	private List<Item> GetLine(int color, int dCol, int dRow)
	{
		List<Item> list = new List<Item>();
		for (int dir = -1; dir <= 1; dir += 2)
		{
			Square square = LevelManager.instance.GetSquare(col + dCol * dir, row + dRow * dir);
			while (square != null && square.item != null && square.item.color == color)
			{
				list.Add(square.item);
				square = LevelManager.instance.GetSquare(square.col + dCol * dir, square.row + dRow * dir);
			}
		}
		return list;
	}

	/// <summary>
	/// Takes the block off and leaves a plain square. A normal match (explosion false) also hits
	/// the solid blocks beside this square.
	/// </summary>
	public void DestroyBlock(bool explosion)
	{
		if (!explosion)
		{
			foreach (Square square in new Square[] { GetNeighborLeft(), GetNeighborRight(), GetNeighborTop(), GetNeighborBottom() })
			{
				if (square != null && (square.squareType.HasFlag(SquareType.SOLIDBLOCK) || square.squareType.HasFlag(SquareType.THRIVINGBLOCK)))
				{
					square.DestroyBlock(explosion: true);
				}
			}
		}
		if ((squareType & Blocks) == SquareType.None)
		{
			return;
		}
		squareType = SquareType.COMMON | SquareType.HAS_ITEM | SquareType.MOVABLE_ITEM;
		foreach (TargetDataProgress target in LevelManager.instance.targetDataProgresses)
		{
			if (target.target == Target.BLOCKS)
			{
				target.CurCount++;
			}
		}
	}

	public bool CanGoInto()
	{
		return squareType.HasFlag(SquareType.HAS_ITEM);
	}

	public bool CanGoOut()
	{
		return squareType.HasFlag(SquareType.MOVABLE_ITEM);
	}
}
