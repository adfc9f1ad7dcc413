/*
 * Scans the match-three board for a swap or special-item activation that would make a match,
 * scores each candidate, and then reports whether any exists, plays the best one, or animates it
 * as a hint. CheckPossibleCombines copies the live grid into BasicSquare cells, or takes a grid it
 * is given. For each movable cell it fills shared search arrays through GetSquareAndItemColor and
 * GetTwoSimilarColors, scores each colour, and calls TryAddSwitchingBlock, whose Add helpers pick
 * the neighbour to swap in. The chosen squares go into nextMoveSquares, which ShowTipCor reads;
 * StopShowTip or a new scan ends that hint.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small copy of one board cell that the move search reads, so a scan can run on a grid other than
/// the live one; colour -1 means the cell has no item.
/// </summary>
public class BasicSquare
{
    public int col;
    public int row;
    public int color = -1;
    public ItemsTypes itemType;
    public SquareType type;

    public BasicSquare(int col, int row, int color, ItemsTypes itemType, SquareType type)
    {
        this.col = col;
        this.row = row;
        this.itemType = itemType;
        this.color = color;
        this.type = type;
    }

    /// <summary>
    /// Cells whose colour equals 666 skip the neighbour search in CheckPossibleCombines and are
    /// scored from their item type instead.
    /// </summary>
    public bool IsBomb()
    {
        return color == 666;
    }
}

/// <summary>
/// The search state lives in fields rather than locals so the helper methods below share it without
/// parameters; each field is reset at the start of a scan or of a cell.
/// </summary>
public class AI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it is null until this component's Start has run.
    /// </summary>
    public static AI instance;
    /// <summary>
    /// Best move of the last full scan: one square for an activation, or neighbour then target cell
    /// for a swap; the bot branch and ShowTipCor read it.
    /// </summary>
    [SerializeField]
    List<Square> nextMoveSquares = new List<Square>();
    /// <summary>
    /// Items captured when ShowTipCor starts, so the hint keeps to those items even after a later
    /// scan replaces nextMoveSquares.
    /// </summary>
    List<Item> animatedItems = new List<Item>();
    /// <summary>
    /// When true, a full scan during play makes the best move itself instead of showing a hint.
    /// </summary>
    public bool allowBotMoves;
    /// <summary>
    /// Loop guard for ShowTipCor; ShowTip sets it and StopShowTip clears it.
    /// </summary>
    bool allowCor;
    /// <summary>
    /// Scratch colour overwritten by GetSquareAndItemColor and by the two-step checks; it means
    /// nothing between calls.
    /// </summary>
    int color = -1;
    /// <summary>
    /// Gets at most one neighbour per colour check, because every Add helper stops after its first
    /// addition.
    /// </summary>
    List<BasicSquare> currentMoveBSquares = new List<BasicSquare>();
    [Header("Searcher vars")]
    int colorsCount;
    /// <summary>
    /// Per colour, how many of the four adjacent cells hold that colour.
    /// </summary>
    int[] closestItemsColors;
    /// <summary>
    /// Per colour, how many two-step cells match the adjacent cell on their side.
    /// </summary>
    int[] crossItemsColors;
    /// <summary>
    /// h and v sum signed offsets of matching cells per colour (left or down -1, right or up +1),
    /// and hTotal and vTotal count them; example: left, left-two and up cells of colour 2 give h[2]
    /// = -2, v[2] = 1, hTotal[2] = 2, vTotal[2] = 1.
    /// </summary>
    int[] h;
    int[] v;
    int[] hTotal;
    int[] vTotal;
    /// <summary>
    /// Slots 0 to 3 hold the left, right, down and up neighbours. Slots 4 to 7 hold the cell two
    /// steps beyond each, set only when it matches its neighbour's colour. Null means out of bounds
    /// or no usable colour.
    /// </summary>
    BasicSquare[] closestBSquares;
    int hAbs;
    int vAbs;
    /// <summary>
    /// Highest power seen this scan. A candidate replaces the stored move only when it is strictly
    /// higher, so among equal powers the first one found in scan order is kept.
    /// </summary>
    int bestPower;
    int power;
    /// <summary>
    /// Sum and count of candidate powers from the last full scan; both stay zero in an
    /// existence-only scan, which never adds to them.
    /// </summary>
    public float totalPower;
    public float totalMatches;

    /// <summary>
    /// Handle for the running hint, kept so ShowTip and CheckPossibleCombines can stop it before
    /// anything else runs.
    /// </summary>
    Coroutine showTipCoroutine;

    private void Start()
    {
        instance = this;   
    }

    /// <summary>
    /// With CheckForExistOnly it returns true at the first playable candidate and false otherwise;
    /// in full mode it always returns false and acts on the best move instead. When basicSquares is
    /// passed, that grid is scanned, but the squares stored for the move are still looked up on the
    /// live LevelManager grid by column and row.
    /// </summary>
    public bool CheckPossibleCombines(bool CheckForExistOnly = false, BasicSquare[,] basicSquares = null)
    {
        // Any running hint stops before the scan, whatever the scan then finds.
        if (showTipCoroutine != null)
        {
            StopCoroutine(showTipCoroutine);
        }

        int levelRows;
        int levelCols;

        if (LevelManager.instance == null)
            return false;

        // Snapshot indexed [col, row]. A missing square becomes type None and is skipped later; an
        // empty square keeps its type but gets colour -1, so it never counts as a match.
        if (basicSquares == null)
        {
            levelRows = LevelManager.instance.maxRows;
            levelCols = LevelManager.instance.maxCols;

            basicSquares = new BasicSquare[levelCols, levelRows];

            for (int row = 0; row < levelRows; row++)
            {
                for (int col = 0; col < levelCols; col++)
                {
                    Square square = LevelManager.instance.GetSquare(col, row);
                    if (square == null)
                    {
                        basicSquares[col, row] = new BasicSquare(col, row, -1, ItemsTypes.NONE, SquareType.None);
                    }
                    else if (square.item == null)
                    {
                        basicSquares[col, row] = new BasicSquare(col, row, -1, ItemsTypes.NONE, square.squareType);
                    }
                    else
                    {
                        basicSquares[col, row] = new BasicSquare(col, row,
                            square.item.color,
                            square.item.currentType,
                            square.squareType);
                    }
                }
            }
        }
        else
        {
            // GetUpperBound(n) + 1 is the length of dimension n, so a passed grid must also be
            // indexed [col, row].
            levelCols = basicSquares.GetUpperBound(0) + 1;
            levelRows = basicSquares.GetUpperBound(1) + 1;
        }

        // This check comes after the snapshot, so outside Playing or RegenLevel both modes return
        // false and nextMoveSquares is left as it was.
        if (LevelManager.instance.gameStatus != GameState.Playing && LevelManager.instance.gameStatus != GameState.RegenLevel)
            return false;

        // All per-colour arrays are sized by colorLimit, so any item colour below 555 on the board
        // must also be below colorLimit to index them.
        nextMoveSquares = new List<Square>();
        colorsCount = LevelManager.instance.colorLimit;
        closestItemsColors = new int[colorsCount];
        crossItemsColors = new int[colorsCount];
        h = new int[colorsCount];
        v = new int[colorsCount];
        hTotal = new int[colorsCount];
        vTotal = new int[colorsCount];
        closestBSquares = new BasicSquare[8];
        color = -1;
        bestPower = 0;
        power = 0;
        totalPower = 0f;
        totalMatches = 0f; 

        // Rows run from the highest index down and columns left to right; together with the strict
        // bestPower comparison, this order decides which of several equal-power moves is kept.
        for (int row = levelRows - 1; row >= 0; row--)
        {
            for (int col = 0; col < levelCols; col++)
            {
                BasicSquare currentBSquare = basicSquares[col, row];
                if (currentBSquare.type != SquareType.None)
                {
                    // Only cells flagged MOVABLE_ITEM are checked as targets; cells of type None
                    // or without the flag are passed over.
                    if (currentBSquare.type.HasFlag(SquareType.MOVABLE_ITEM))
                    {
                        //Quick check for bombs like 5x5
                        if (currentBSquare.IsBomb())
                        {
                            // Scored from the item type alone: 4 for either striped type, then 5,
                            // 6 and 7 for the other listed types, and 0 for anything else. Such a
                            // cell is never a swap target, so the loop continues past the
                            // neighbour search.
                            power = 0;

                            switch (currentBSquare.itemType)
                            {
                                case ItemsTypes.VERTICAL_STRIPPED:
                                    power = 4;
                                    break;
                                case ItemsTypes.HORIZONTAL_STRIPPED:
                                    power = 4;
                                    break;
                                case ItemsTypes.BOMB:
                                    power = 5;
                                    break;
                                case ItemsTypes.BOMB_CROSS:
                                    power = 6;
                                    break;
                                case ItemsTypes.RAINBOW:
                                    power = 7;
                                    break;
                            }

                            // In existence mode any listed type is enough, since each scores at
                            // least 4; in full mode a new best makes this single square the move,
                            // which the bot later activates.
                            if (CheckForExistOnly)
                            {
                                if (power >= 3)
                                    return true;

                            }
                            else if (power > 0)
                            {
                                totalPower += power;
                                totalMatches ++;
                                if (bestPower < power)
                                {
                                    bestPower = power;
                                    nextMoveSquares.Clear();
                                    nextMoveSquares.Add(LevelManager.instance.GetSquare(col, row));
                                }
                            }
                            continue;
                        }

                        // Reset for each cell so the previous cell's neighbour counts do not carry
                        // into this one.
                        for (int i = 0; i < colorsCount; i++)
                        {
                            closestItemsColors[i] = 0;
                            h[i] = 0;
                            v[i] = 0;
                            hTotal[i] = 0;
                            vTotal[i] = 0;
                        }

                        for (int i = 0; i < closestBSquares.Length; i++)
                        {
                            closestBSquares[i] = null;
                        }

                        // Bounds checks keep the offsets inside the grid; a cell on an edge leaves
                        // that side's slot null.
                        if (col > 0)
                        {
                            GetSquareAndItemColor(col, row, -1, 0, 0, SearchDirection.Horizontal, ref basicSquares); //left
                        }

                        if (col < levelCols - 1)
                        {
                            GetSquareAndItemColor(col, row, 1, 0, 1, SearchDirection.Horizontal, ref basicSquares); //right
                        }

                        if (row > 0)
                        {
                            GetSquareAndItemColor(col, row, 0, -1, 2, SearchDirection.Vertical, ref basicSquares);//down
                        }

                        if (row < levelRows - 1)
                        {
                            GetSquareAndItemColor(col, row, 0, 1, 3, SearchDirection.Vertical, ref basicSquares);//up
                        }

                        // Colours with fewer than two adjacent cells are skipped: one adjacent
                        // cell is the piece swapped in, and a line of three through this cell
                        // needs at least one more adjacent cell.
                        for (int i = 0; i < colorsCount; i++)
                        {
                            if (closestItemsColors[i] < 2)
                                continue;

                            crossItemsColors[i] = 0;

                            // A two-step cell counts only when it and the adjacent cell on its
                            // side share colour i. It then pushes h or v further toward that side
                            // and fills slots 4 to 7, which AddHorizontal and AddVertical read to
                            // tell a paired neighbour from a lone one.
                            if (col > 1)
                            {
                                color = GetTwoSimilarColors(closestBSquares[0], basicSquares[col - 2, row]);
                                if (color == i)
                                {
                                    crossItemsColors[i]++;
                                    h[i]--;
                                    hTotal[i]++;
                                    closestBSquares[4] = basicSquares[col - 2, row];
                                }
                                else
                                {
                                    closestBSquares[4] = null;
                                }
                            }

                            if (col < levelCols - 2)
                            {
                                color = GetTwoSimilarColors(closestBSquares[1], basicSquares[col + 2, row]);
                                if (color == i)
                                {
                                    crossItemsColors[i]++;
                                    h[i]++;
                                    hTotal[i]++;
                                    closestBSquares[5] = basicSquares[col + 2, row];
                                }
                                else
                                {
                                    closestBSquares[5] = null;
                                }
                            }

                            if (row > 1)
                            {
                                color = GetTwoSimilarColors(closestBSquares[2], basicSquares[col, row - 2]);
                                if (color == i)
                                {
                                    crossItemsColors[i]++;
                                    v[i]--;
                                    vTotal[i]++;
                                    closestBSquares[6] = basicSquares[col, row - 2];
                                }
                                else
                                {
                                    closestBSquares[6] = null;
                                }
                            }

                            if (row < levelRows - 2)
                            {
                                color = GetTwoSimilarColors(closestBSquares[3], basicSquares[col, row + 2]);
                                if (color == i)
                                {
                                    crossItemsColors[i]++;
                                    v[i]++;
                                    vTotal[i]++;
                                    closestBSquares[7] = basicSquares[col, row + 2];
                                }
                                else
                                {
                                    closestBSquares[7] = null;
                                }
                            }

                            // Example: left, left-two and up cells of colour i give 2 adjacent
                            // plus 1 two-step, so power is 3 with hAbs 2 and vAbs 1. There is no
                            // reduction, and the up cell is swapped in to complete left-two, left,
                            // centre.
                            power = (crossItemsColors[i] + closestItemsColors[i]);

                            hAbs = System.Math.Abs(h[i]);
                            vAbs = System.Math.Abs(v[i]);

                            // When both balances are even (0 or 2), one is taken off power.
                            // Example: left, left-two, right and right-two give power 4 with h 0
                            // and v 0, reduced to 3; left and right alone give 2, reduced to 1,
                            // which fails the threshold.
                            if (hAbs == 0 && vAbs == 0 || hAbs == 2 && vAbs == 0 || hAbs == 0 && vAbs == 2 || (hAbs == 2 && vAbs == 2))
                            {
                                power--;
                            }

                            // Power 3 or more makes a candidate only if TryAddSwitchingBlock finds
                            // a movable neighbour of colour i; otherwise nothing is recorded.
                            if (power >= 3)
                            {
                                currentMoveBSquares.Clear();
                                TryAddSwitchingBlock(i);
                                if (currentMoveBSquares.Count > 0) //if has possible move by some reason
                                {
                                    if (CheckForExistOnly)
                                        return true;

                                    totalPower += power;
                                    totalMatches++;
                                    if (bestPower < power)
                                    {
                                        bestPower = power;
                                        nextMoveSquares.Clear();
                                        // Stored as neighbour then target, because the bot branch
                                        // calls SwitchWith from the first square onto the second.
                                        nextMoveSquares.Add(LevelManager.instance.GetSquare(currentMoveBSquares[0].col, currentMoveBSquares[0].row));
                                        nextMoveSquares.Add(LevelManager.instance.GetSquare(col, row));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // An existence scan that reaches this point found nothing.
        if (CheckForExistOnly)
            return false;

        // Moves are played or hinted only during Playing with Limit above zero; a RegenLevel scan
        // records the move but neither plays nor hints it.
        if (LevelManager.instance.GameStatus == GameState.Playing && LevelManager.instance.Limit > 0)
        {
            if (!CheckForExistOnly)
            {
                if (allowBotMoves)
                {
                    int count = nextMoveSquares.Count;

                    // One square comes from the item-type branch and is activated; two squares are
                    // a swap.
                    if (count == 1)
                    {
                        nextMoveSquares[0].item.ActivateSpecialItem();
                    }
                    else if (count == 2)
                    {
                        nextMoveSquares[0].item.SwitchWith(nextMoveSquares[1]);
                    }
                }
                else
                    ShowTip();

            }
        }

        // With no move found and dragging allowed, NoMatches is called unless the current level
        // sets NoRegen; this also applies during RegenLevel.
        if (!LevelManager.instance.DragBlocked &&  nextMoveSquares.Count == 0 && !CheckForExistOnly)
        {
            if(!LevelManager.instance.curLevel.NoRegen)
                LevelManager.instance.NoMatches();
        }

        // A full scan always ends here with false; callers that need a yes or no must pass
        // CheckForExistOnly.
        return false;
    }

    /// <summary>
    /// Picks which adjacent cell moves into the target, using the hAbs and vAbs values the caller
    /// left. An axis with balance 1 supplies the mover; when both are 1, the axis with fewer
    /// matching cells supplies it. When both are even, it uses the Any helper on the axis with the
    /// larger balance, or the larger total if balances tie, and AddAnything if totals tie too.
    /// </summary>
    void TryAddSwitchingBlock(int index)
    {
        if (vAbs == 1)
        {
            if (hAbs == 1)
            {
                if (vTotal[index] > hTotal[index])
                {
                    AddHorizontal(index);
                }
                else if (vTotal[index] < hTotal[index])
                {
                    AddVertical(index);
                }
                else
                {
                    AddAnything(index);
                }
            }
            else
            {
                AddVertical(index);
            }
        }
        else
        {
            if (hAbs == 1)
            {
                AddHorizontal(index);
            }
            else
            {
                if (hAbs == vAbs)
                {
                    if (vTotal[index] == hTotal[index])
                    {
                        AddAnything(index);
                    }
                    else if (vTotal[index] < hTotal[index])
                    {
                        AddAnyHorizontal(index);
                    }
                    else
                    {
                        AddAnyVertical(index);
                    }
                }

                else if (vAbs < hAbs)
                {
                    AddAnyHorizontal(index);
                }
                else
                {
                    AddAnyVertical(index);
                }
            }
        }
    }

    /// <summary>
    /// Stores the neighbour at the offset in slot squareIndex. If it has a square type and a colour
    /// from 0 to 554, it is counted for that colour, with colOffset added to h or rowOffset to v
    /// according to dir. Otherwise the slot is set back to null, so empty cells and item-scored
    /// cells never count as matches.
    /// </summary>
    void GetSquareAndItemColor(int col, int row, int colOffset, int rowOffset, int squareIndex, SearchDirection dir, ref BasicSquare[,] basicSquares)
    {
        closestBSquares[squareIndex] = basicSquares[col + colOffset, row + rowOffset];
        if (closestBSquares[squareIndex].type != SquareType.None)
        {
            color = closestBSquares[squareIndex].color;

            if (color != -1 && color < 555)
            {
                closestItemsColors[color]++;

                if (dir == SearchDirection.Horizontal)
                {
                    h[color] += colOffset;
                    hTotal[color]++;
                }
                else
                {
                    v[color] += rowOffset;
                    vTotal[color]++;
                }

                return;
            }
        }

        closestBSquares[squareIndex] = null;
    }

    /// <summary>
    /// Returns the first cell's colour when both cells share it, otherwise -1. A null first cell
    /// gives -1, and so do two cells of colour -1, which never equals a colour index.
    /// </summary>
    int GetTwoSimilarColors(BasicSquare square1, BasicSquare square2)
    {
        if (square1 != null)
        {
            if (square1.color == square2.color)
            {
                return square1.color;
            }
        }

        return -1;
    }

    /// <summary>
    /// Adds the left neighbour, or else the right one, when it has colour targetColor, is movable
    /// and has a null two-step slot, meaning it is not paired with the cell beyond it.
    /// </summary>
    void AddHorizontal(int targetColor)
    {
        if (closestBSquares[0] != null && closestBSquares[4] == null)
        {
            if (closestBSquares[0].color == targetColor)
            {
                if (closestBSquares[0].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[0]);
                    return;
                }
            }
        }

        if (closestBSquares[1] != null && closestBSquares[5] == null)
        {
            if (closestBSquares[1].color == targetColor)
            {
                if (closestBSquares[1].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[1]);
                }
            }
        }
    }

    /// <summary>
    /// Same order and checks as AddHorizontal but without the two-step condition, so a paired
    /// neighbour can also be chosen.
    /// </summary>
    void AddAnyHorizontal(int targetColor)
    {
        if (closestBSquares[0] != null)
        {
            if (closestBSquares[0].color == targetColor)
            {
                if (closestBSquares[0].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[0]);
                    return;
                }
            }
        }

        if (closestBSquares[1] != null)
        {
            if (closestBSquares[1].color == targetColor)
            {
                if (closestBSquares[1].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[1]);
                }
            }
        }
    }

    /// <summary>
    /// Vertical form of AddHorizontal, trying down (slot 2) before up (slot 3) and skipping a
    /// neighbour whose slot 6 or 7 is set.
    /// </summary>
    void AddVertical(int targetColor)
    {
        if (closestBSquares[2] != null && closestBSquares[6] == null)
        {
            if (closestBSquares[2].color == targetColor)
            {
                if (closestBSquares[2].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[2]);
                    return;
                }
            }
        }

        if (closestBSquares[3] != null && closestBSquares[7] == null)
        {
            if (closestBSquares[3].color == targetColor)
            {
                if (closestBSquares[3].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[3]);
                }
            }
        }
    }

    /// <summary>
    /// Vertical form of AddAnyHorizontal: down first, then up, paired or not.
    /// </summary>
    void AddAnyVertical(int targetColor)
    {
        if (closestBSquares[2] != null)
        {
            if (closestBSquares[2].color == targetColor)
            {
                if (closestBSquares[2].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[2]);
                    return;
                }
            }
        }

        if (closestBSquares[3] != null)
        {
            if (closestBSquares[3].color == targetColor)
            {
                if (closestBSquares[3].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[3]);
                }
            }
        }
    }

    /// <summary>
    /// The first pass tries only the first side, in the order left, right, down, up, that has a
    /// neighbour and no paired two-step cell; if that side fails on colour or movability, no other
    /// side is tried in this pass. The second pass then takes the first matching movable neighbour
    /// in the same order, paired or not.
    /// </summary>
    void AddAnything(int targetColor)
    {
        if (closestBSquares[0] != null && closestBSquares[4] == null)
        {
            if (closestBSquares[0].color == targetColor)
            {
                if (closestBSquares[0].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[0]);
                }
            }
        }
        else if (closestBSquares[1] != null && closestBSquares[5] == null)
        {
            if (closestBSquares[1].color == targetColor)
            {
                if (closestBSquares[1].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[1]);
                }
            }
        }
        else if (closestBSquares[2] != null && closestBSquares[6] == null)
        {
            if (closestBSquares[2].color == targetColor)
            {
                if (closestBSquares[2].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[2]);
                }
            }
        }
        else if (closestBSquares[3] != null && closestBSquares[7] == null)
        {
            if (closestBSquares[3].color == targetColor)
            {
                if (closestBSquares[3].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[3]);
                }
            }
        }

        if (currentMoveBSquares.Count > 0)
            return;

        if (closestBSquares[0] != null)
        {
            if (closestBSquares[0].color == targetColor)
            {
                if (closestBSquares[0].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[0]);
                    return;
                }
            }
        }

        if (closestBSquares[1] != null)
        {
            if (closestBSquares[1].color == targetColor)
            {
                if (closestBSquares[1].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[1]);
                    return;
                }
            }
        }

        if (closestBSquares[2] != null)
        {
            if (closestBSquares[2].color == targetColor)
            {
                if (closestBSquares[2].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[2]);
                    return;
                }
            }
        }

        if (closestBSquares[3] != null)
        {
            if (closestBSquares[3].color == targetColor)
            {
                if (closestBSquares[3].type.HasFlag(SquareType.MOVABLE_ITEM))
                {
                    currentMoveBSquares.Add(closestBSquares[3]);
                }
            }
        }
    }

    /// <summary>
    /// Restarts the hint; allowCor is set first so the new coroutine does not stop at its first
    /// check.
    /// </summary>
    public void ShowTip()
    {
        allowCor = true;

        if (showTipCoroutine != null)
        {
            StopCoroutine(showTipCoroutine);
        }

        showTipCoroutine = StartCoroutine(ShowTipCor());
    }

    /// <summary>
    /// Plays tip1 on the captured items after 4 seconds, again 3 seconds later, then every 0.6
    /// seconds after another 2 seconds, until allowCor is cleared. It ends at once when there are
    /// no move squares, and also when a captured item with an animator has an inactive object.
    /// </summary>
    IEnumerator ShowTipCor()
    {
        animatedItems.Clear();

        if (nextMoveSquares.Count == 0)
            yield break;

        foreach (Square s in nextMoveSquares)
        {
            if (s.item != null)
            {
                animatedItems.Add(s.item);
            }
        }

        yield return new WaitForSeconds(4);

        // allowCor is checked only after each wait, so StopShowTip takes effect at the next check.
        if (!allowCor)
            yield break;

        foreach (Item item in animatedItems)
        {
            if (item != null)
            {
                if (item.anim != null)
                {
                    if (!item.gameObject.activeSelf)
                        yield break;

                    item.anim.Play("tip1");
                }
            }
        }

        yield return new WaitForSeconds(3);

        if (!allowCor)
            yield break;

        foreach (Item item in animatedItems)
        {
            if (item != null)
            {
                if (item.anim != null)
                {
                    if (!item.gameObject.activeSelf)
                        yield break;

                    item.anim.Play("tip1");
                }
            }
        }

        yield return new WaitForSeconds(2);

        while (allowCor)
        {
            foreach (Item item in animatedItems)
            {
                if (item != null)
                {
                    if (item.anim != null)
                    {
                        if (!item.gameObject.activeSelf)
                            yield break;

                        item.anim.Play("tip1");
                    }
                }
            }

            yield return new WaitForSeconds(0.6f);
        }
    }

    /// <summary>
    /// Leaves the coroutine running but clears its guard and item list, so it plays nothing more
    /// and exits at its next check.
    /// </summary>
    public void StopShowTip()
    {
        allowCor = false;
        animatedItems.Clear();
    }
}
