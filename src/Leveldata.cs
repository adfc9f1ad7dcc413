/*
 * Stores one level as an asset: map, targets, limits, colour weights and tutorial steps. GenColors
 * builds the starting board in arr through FillArray, which loops over PrepareArray,
 * CalcColorsPool and CanPosition and then asks AI.instance whether a move exists. During play the
 * GetNeedColor overloads choose a new item's colour from how far each colour falls short of its
 * share. tutorPosition is shared by the tutorial methods and reset by GenColors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class ColorsSetter {
	public int[] choosedColors;
	/// <summary>
	/// Relative weight of each colour index, compared against the sum of all entries.
	/// </summary>
	public int[] itemsProportion;
}

[CreateAssetMenu (fileName = "LevelData", menuName = "SO/LevelData", order = 0)]
public class LevelData : ScriptableObject {
	public ColorsSetter colorsSetter;
	public List<TargetData> targets;
	[HideInInspector]
	public LIMIT limitType;
	public int limitCount;

	/// <summary>
	/// When set, GetNeedColor reads playItemsProportion; board generation always reads
	/// colorsSetter.itemsProportion.
	/// </summary>
	public bool UsePlayItemsProportion;
	public int[] playItemsProportion;

	public bool GenNoMatch=false;
	public bool NoRegen=false;
	public LevelData tutorAfter;
	public PetType infSkill;
	public LevelData easyVersion;
	public int countToEasy;
	public MapData mapData;
	/// <summary>
	/// Generated board, indexed [row, column]: 0 and above are colours, -1 no item, -2 still to
	/// fill, -3 used, -4 other item, -5 ingredient.
	/// </summary>
	public int[, ] arr;

	[SerializeField]
	private TutorState[] tutorStates;
	private int tutorPosition;

	/// <summary>
	/// Once the steps run out it also tells TutorialController to show NONE, which clears the last
	/// step.
	/// </summary>
	public bool HasTutorStep () {
		if (tutorStates.Length != 0 && tutorPosition < tutorStates.Length) {
			return true;
		}
		TutorialController.instance.ShowTutorStep (TutorState.NONE);
		return false;
	}
	/// <summary>
	/// Shows the current step, then advances; call only after HasTutorStep returned true, or the
	/// index runs past the array.
	/// </summary>
	public void NextTutorStep () {
		TutorialController.instance.ShowTutorStep (tutorStates[tutorPosition++]);
		Debug.Log ("NextTutorStep");
	}

	/// <summary>
	/// Expected count per colour is its weight share times the items on the field; colours are
	/// ranked by expected minus current, and each in turn is taken with 50% chance, the last
	/// always. curColors must not be longer than the weight array. Example: weights {1,1,2},
	/// curColors {3,3,2} give expected {2,2,4}, deficits {-1,-1,2}, so colour 2 is tried first.
	/// </summary>
	public int GetNeedColor (List<int> curColors, List<int> fromColors = null) {
		int[] props;
		if (UsePlayItemsProportion) {
			props = playItemsProportion;
		} else {
			props = colorsSetter.itemsProportion;
		}

		float[] expt = new float[props.Length];

		float totalOnField = curColors.Sum ();
		float totalProp = 0;
		for (int i = 0; i < props.Length; i++) {
			totalProp += props[i];
		}

		for (int i = 0; i < props.Length; i++) {
			if (props[i] > 0) {
				expt[i] = props[i] / totalProp * totalOnField;
			}
		}
		float min = float.MinValue;
		int needCol = 0;

		for (int i = 0; i < curColors.Count; i++) {
			if (expt[i] - curColors[i] > min) {
				needCol = i;
				min = expt[i] - curColors[i];
			}
		}
		var list = new List<ColValfloat> ();
		for (int i = 0; i < curColors.Count; i++) {
			list.Add (new ColValfloat () {
				col = i,
					val = expt[i] - curColors[i]
			});
		}
		list.Sort (delegate (ColValfloat i1, ColValfloat i2) { return i2.val.CompareTo (i1.val); });
		if (fromColors != null) {
			for (int i = 0; i < list.Count; i++) {
				// With fromColors, candidates outside it are skipped, except the last in the
				// ranking, which is returned regardless.
				if (i == list.Count - 1 || (UnityEngine.Random.Range (0f, 1f) < 0.5f && fromColors.Contains (list[i].col))) {
					return list[i].col;
				}
			}
		} else {
			for (int i = 0; i < list.Count; i++) {
				if (i == list.Count - 1 || UnityEngine.Random.Range (0f, 1f) < 0.5f) {
					return list[i].col;
				}
			}
		}
		Debug.Log ("Need " + needCol);
		return needCol;
	}

	/// <summary>
	/// Scales the values in place to sum to 1; a zero sum gives NaN or infinite entries under float
	/// division.
	/// </summary>
	public void Normalize (float[] norm) {
		float sum = 0;
		for (int i = 0; i < norm.Length; i++) {
			sum += norm[i];
		}
		for (int i = 0; i < norm.Length; i++) {
			norm[i] /= sum;
		}

	}

	/// <summary>
	/// Used only with a SCORE target and no COLLECT target. Starting from each colour's current
	/// share, shares above R grow by d = (TotalDif - difficulty) * R and the rest shrink by d, then
	/// are renormalised. Example: shares {0.5,0.3,0.2}, R 0.3, d 0.1 give {0.6,0.2,0.1}, then about
	/// {0.67,0.22,0.11}. The colour furthest below its target count is chosen.
	/// </summary>
	public int GetNeedColor (List<int> curColors, float difficulty, List<int> fromColors = null) {
		if (!LevelManager.instance.IsTarget (Target.SCORE) || LevelManager.instance.IsTarget (Target.COLLECT)) {
			return GetNeedColor (curColors, fromColors);
		}
		int[] props;
		if (UsePlayItemsProportion) {
			props = playItemsProportion;
		} else {
			props = colorsSetter.itemsProportion;
		}

		float[] expt = new float[props.Length];

		float totalOnField = curColors.Sum ();

		for (int i = 0; i < curColors.Count; i++) {
			if (props[i] > 0) {
				expt[i] = curColors[i] / totalOnField;
			}
		}

		float R = LevelManager.SrGeom (expt);
		float d = (LevelManager.TotalDif (curColors) - difficulty) * R;

		float maxProp = 0;
		for (int i = 0; i < curColors.Count; i++) {
			if (expt[i] > maxProp) {
				maxProp = expt[i];
			}
		}

		for (int i = 0; i < curColors.Count; i++) {
			if (expt[i] > R) {
				expt[i] += d;
			} else {
				expt[i] -= d;
			}
		}
		Normalize (expt);

		float min = float.MinValue;
		int needCol = 0;

		needCol = 0;

		// Deterministic here: the largest gap wins, ties going to the lowest index.
		if (fromColors == null) {
			for (int i = 0; i < curColors.Count; i++) {
				if (expt[i] * totalOnField - curColors[i] > min) {
					needCol = i;
					min = expt[i] * totalOnField - curColors[i];
				}
			}
		} else {
			var list = new List<ColValfloat> ();
			for (int i = 0; i < curColors.Count; i++) {
				list.Add (new ColValfloat () {
					col = i,
						val = expt[i] * totalOnField - curColors[i]
				});
			}
			list.Sort (delegate (ColValfloat i1, ColValfloat i2) { return i2.val.CompareTo (i1.val); });
			{
				int i = 0;
				// RemoveAll shifts later entries left, so i is not advanced after a removal.
				while (i < list.Count) {
					if (!fromColors.Contains (list[i].col)) {
						list.RemoveAll (v => v.col == list[i].col);
						continue;
					}
					++i;
				}
			}
			// Each remaining candidate is taken with 75% chance, leaning harder toward the top
			// than the plain overload.
			for (int i = 0; i < list.Count; i++) {

				// If fromColors leaves no candidates, the most needed colour of all is taken below.
				if (i == list.Count - 1 || UnityEngine.Random.Range (0f, 1f) < 0.75f) {
					return list[i].col;
				}
			}
			needCol = GetNeedColor (curColors, difficulty);
		}

		return needCol;

	}

	/// <summary>
	/// Marks each cell and returns how many are -2, still needing a colour. fromCurrent reads live
	/// squares from LevelManager; otherwise mapData item codes apply: 100 empty, 101 and above a
	/// preset colour (code minus 101), 1 to 99 another item, 5 an ingredient. Example: code 103
	/// presets colour 2 when there are at least three weights.
	/// </summary>
	public int PrepareArray (int[, ] fieldArray, bool fromCurrent = false) {
		int countUsed = 0;
		if (fromCurrent) {
			for (int i = 0; i < mapData.height; i++) {
				for (int j = 0; j < mapData.width; j++) {

					Square sq = LevelManager.instance.GetSquare (j, i, false);
					fieldArray[i, j] = -1;
					if (sq != null && sq.squareType.HasFlag (SquareType.HAS_ITEM)) {
						// Chained squares skip this; a chained plain item keeps its live colour
						// below.
						if (sq.item != null && !sq.squareType.HasFlag (SquareType.CHAINS)) {
							if (sq.item.currentType == ItemsTypes.INGREDIENT) {
								fieldArray[i, j] = -5;
							} else if (sq.item.currentType == ItemsTypes.NONE) {
								fieldArray[i, j] = -2;
								countUsed++;
							} else {
								fieldArray[i, j] = -4;
							}
						}
					}
					if (sq != null && sq.item != null && sq.squareType.HasFlag (SquareType.CHAINS) && sq.item.currentType == ItemsTypes.NONE) {
						fieldArray[i, j] = sq.item.color;
					}
				}
			}
		} else {
			for (int i = 0; i < mapData.height; i++) {
				for (int j = 0; j < mapData.width; j++) {
					SquareType sType = Data.consts.CastToNewSquareType ((SquareTypes) mapData.squares[i * mapData.width + j]);
					fieldArray[i, j] = 0;
					if (!(sType.HasFlag (SquareType.HAS_ITEM))) {
						fieldArray[i, j] = -1;
					}
					if (fieldArray[i, j] == 0) {
						countUsed++;
						fieldArray[i, j] = -2;
					}
					// A preset colour outside the weight range is ignored, leaving the cell to be
					// filled.
					if (mapData.items[i * mapData.width + j] >= 101 && colorsSetter.itemsProportion.Length > mapData.items[i * mapData.width + j] - 101) {
						fieldArray[i, j] = mapData.items[i * mapData.width + j] - 101;
						countUsed--;
					}
					if (mapData.items[i * mapData.width + j] == 100) {
						countUsed--;
						fieldArray[i, j] = -1;
					}
					if (mapData.items[i * mapData.width + j] < 100 && mapData.items[i * mapData.width + j] > 0) {
						countUsed--;
						if (LevelManager.instance.curLevel.mapData.items[i * mapData.width + j] == 5)
							fieldArray[i, j] = -5;
						else
							fieldArray[i, j] = -4;
					}
				}
			}
		}
		PrintField (fieldArray);
		return countUsed;
	}

	/// <summary>
	/// Records only whether each square carries MOVABLE_ITEM; FillArray hands this to the
	/// BasicSquare copies used for the move check.
	/// </summary>
	public void PrepareObstacle (SquareType[, ] obstacleArray, bool fromCurrent = false) {
		if (fromCurrent) {
			for (int i = 0; i < mapData.height; i++) {
				for (int j = 0; j < mapData.width; j++) {
					if (!LevelManager.instance.GetSquare (j, i, false).squareType.HasFlag (SquareType.MOVABLE_ITEM)) {
						obstacleArray[i, j] = SquareType.None;
					} else {
						obstacleArray[i, j] = SquareType.MOVABLE_ITEM;
					}
				}
			}
		} else {
			for (int i = 0; i < mapData.height; i++) {
				for (int j = 0; j < mapData.width; j++) {
					SquareType sType = Data.consts.CastToNewSquareType ((SquareTypes) mapData.squares[i * mapData.width + j]);
					if (!sType.HasFlag (SquareType.MOVABLE_ITEM)) {
						obstacleArray[i, j] = SquareType.None;
					} else {
						obstacleArray[i, j] = SquareType.MOVABLE_ITEM;
					}
				}
			}
		}
	}

	/// <summary>
	/// Each colour's budget is floor(weight * countUsed / total weight) + 3, minus its cells
	/// already in arr, so budgets together exceed countUsed. Example: weights {1,1,2} and 20 cells
	/// give {8,8,13} before presets; budgets can go negative.
	/// </summary>
	public int[] CalcColorsPool (int countUsed) {
		int sumInts = 0;
		for (int i = 0; i < colorsSetter.itemsProportion.Length; i++) {
			sumInts += colorsSetter.itemsProportion[i];
		}
		float coefWith3 = (float) countUsed / sumInts;
		int[] ret = new int[colorsSetter.itemsProportion.Length];
		for (int i = 0; i < colorsSetter.itemsProportion.Length; i++) {
			ret[i] = (int) (colorsSetter.itemsProportion[i] * coefWith3) + 3;
		}

		for (int i = 0; i < mapData.height; i++) {
			for (int j = 0; j < mapData.width; j++) {
				if (arr[i, j] >= 0) {
					ret[arr[i, j]]--;
				}
			}
		}

		for (int i = 0; i < colorsSetter.itemsProportion.Length; i++) {
			ret[i] = (int) (colorsSetter.itemsProportion[i] * coefWith3) + 3;
		}

		for (int i = 0; i < mapData.height; i++) {
			for (int j = 0; j < mapData.width; j++) {
				if (arr[i, j] >= 0) {
					ret[arr[i, j]]--;
				}
			}
		}

		return ret;
	}

	/// <summary>
	/// Logs one row of the first dimension per line, each value right-aligned to width 2.
	/// </summary>
	public static void PrintField (int[, ] fieldArray) {
		string txt = "Field\n";
		for (int i = 0; i <= fieldArray.GetUpperBound (0); i++) {
			for (int j = 0; j <= fieldArray.GetUpperBound (1); j++) {
				txt += " " + fieldArray[i, j].ToString ().PadLeft (2, ' ');
			}
			txt += "\n";
		}
		Debug.Log (txt);
	}

	/// <summary>
	/// Fills free cells at random, never making a line of three, and retries the whole board when a
	/// cell fits no colour, or until a move is possible, unless GenNoMatch is set. Stops after 2000
	/// attempts; always returns true.
	/// </summary>
	public bool FillArray (int[, ] fieldArray, bool fromCurrent = false) {
		// Counts whole-board attempts; each outer pass uses one.
		int CIteration = 2000;
		bool match = false;

		SquareType[, ] obstacleArray = new SquareType[mapData.height, mapData.width];
		PrepareObstacle (obstacleArray, fromCurrent);

		int countUnset;
		do {
			countUnset = PrepareArray (fieldArray, fromCurrent);
			if (countUnset == 0)
				return true;
			int[] colorsPool = CalcColorsPool (countUnset);
			do {

				int colorToSet = 0;

				int i = 0, j = 0;
				// Samples random cells until one marked -2 is hit.
				do {
					i = UnityEngine.Random.Range (0, mapData.height);
					j = UnityEngine.Random.Range (0, mapData.width);
				} while (fieldArray[i, j] != -2);

				List<ColVal> positionColorsList = new List<ColVal> ();

				for (int k = 0; k < colorsPool.Length; k++) {
					positionColorsList.Add (new ColVal () { col = k, val = colorsPool[k] });
				}

				positionColorsList.Sort (delegate (ColVal i1, ColVal i2) { return i2.val.CompareTo (i1.val); });

				if (positionColorsList.Count > 1) {
					// A third of the time a random other colour swaps into first place, so the
					// largest budget is not always tried first.
					if (UnityEngine.Random.value < 0.33f) {
						int r = UnityEngine.Random.Range (1, positionColorsList.Count);
						ColVal t = positionColorsList[r];
						positionColorsList[r] = positionColorsList[0];
						positionColorsList[0] = t;
					}
				}
				int positionColid = 0;
				// Tries colours in order until CanPosition accepts one; if none does, colorToSet
				// is the last one tried.
				do {
					if (positionColid >= positionColorsList.Count)
						break;
					colorToSet = positionColorsList[positionColid].col;
					positionColid++;
				} while (!CanPosition (fieldArray, i, j, colorToSet));

				// If no colour fits, the cell never will on this board, so the board is started
				// again.
				if (CanPosition (fieldArray, i, j, colorToSet) && fieldArray[i, j] == -2) {
					fieldArray[i, j] = colorToSet;
					countUnset--;
					if (colorsPool == null || colorsPool.Length == 0) {
						Debug.LogError ("Colors Setter is empty");
					} else {
						colorsPool[colorToSet]--;
					}
				} else {
					break;
				}

			} while (countUnset > 0 && CIteration > 0);

			CIteration--;

			if (CIteration == 0)
				Debug.Log ("FinishedNo");
			// gTable is indexed [column, row], the transpose of fieldArray; -4 becomes a bomb with
			// colour 666, -5 an ingredient with 1000, other negatives an empty square.
			BasicSquare[, ] gTable = new BasicSquare[mapData.width, mapData.height];
			for (int i = 0; i < mapData.height; i++) {
				for (int j = 0; j < mapData.width; j++) {
					if (fieldArray[i, j] >= 0) {
						gTable[j, i] = new BasicSquare (j, i, fieldArray[i, j], ItemsTypes.NONE, obstacleArray[i, j]);
					} else if (fieldArray[i, j] == -4) {
						gTable[j, i] = new BasicSquare (j, i, 666, ItemsTypes.BOMB, obstacleArray[i, j]);
					} else if (fieldArray[i, j] == -5) {
						gTable[j, i] = new BasicSquare (j, i, 1000, ItemsTypes.INGREDIENT, obstacleArray[i, j]);
					} else {
						gTable[j, i] = new BasicSquare (j, i, -1, ItemsTypes.NONE, obstacleArray[i, j]);
					}
				}
			}
			// The board is kept once every cell is filled and, unless GenNoMatch is set, a
			// possible combination exists.
			match = AI.instance.CheckPossibleCombines (true, gTable);
			Debug.Log ("cI" + CIteration + "Match: " + match);
			PrintField (fieldArray);

		} while (CIteration != 0 && (countUnset > 0 || !GenNoMatch && !match));

		return true;
	}

	/// <summary>
	/// Restarts the tutorial from its first step and generates a fresh board into arr.
	/// </summary>
	public void GenColors () {
		tutorPosition = 0;
		arr = new int[mapData.height, mapData.width];
		FillArray (arr);
	}

	/// <summary>
	/// Item code 100 marks an empty cell; items are stored row-major.
	/// </summary>
	public bool IsItemEmpty (int row, int col) {
		return mapData.items[row * mapData.width + (col)] == 100;
	}

	/// <summary>
	/// -3 is negative, so CalcColorsPool no longer counts this cell's colour.
	/// </summary>
	public void SetItemUsed (int row, int col) {
		arr[row, col] = -3;
	}
	/// <summary>
	/// Pairs a colour index with a score so colours can be sorted by it.
	/// </summary>
	private struct ColVal {
		public int col;
		public int val;
	}

	private struct ColValfloat {
		public int col;
		public float val;
	}

	/// <summary>
	/// Rejects a colour that would finish three in a row with two neighbours on one side or one on
	/// each side.
	/// </summary>
	public static bool CanPosition (int[, ] array, int row, int col, int color) {
		int minRow = Math.Max (row - 2, array.GetLowerBound (0));
		int maxRow = Math.Min (row + 2, array.GetUpperBound (0));

		int minCol = Math.Max (col - 2, array.GetLowerBound (1));
		int maxCol = Math.Min (col + 2, array.GetUpperBound (1));

		int verticalCount = 0;
		if (row - 1 >= 0 && row + 1 <= array.GetUpperBound (0) && array[row - 1, col] == color && array[row + 1, col] == color) {
			verticalCount = 2;
		}
		int horizontalCount = 0;
		if (col - 1 >= 0 && col + 1 <= array.GetUpperBound (1) && array[row, col - 1] == color && array[row, col + 1] == color) {
			horizontalCount = 2;
		}

		int above = 0;
		for (int i = minRow; i < row; i++) {
			if (array[i, col] == color) {
				above++;
			}
		}
		int below = 0;
		for (int i = row + 1; i <= maxRow; i++) {
			if (array[i, col] == color) {
				below++;
			}
		}

		int left = 0;
		for (int j = minCol; j < col; j++) {
			if (array[row, j] == color) {
				left++;
			}
		}
		int right = 0;
		for (int j = col + 1; j <= maxCol; j++) {
			if (array[row, j] == color) {
				right++;
			}
		}

		return !(above == 2 || below == 2 || left == 2 || right == 2 || horizontalCount == 2 || verticalCount == 2);

	}

}
