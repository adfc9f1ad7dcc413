using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs a level: builds the board from the level data, turns mouse input into swaps, clears matches
/// and refills, counts the goals and ends the level. Row 0 is the top row; pieces fall toward
/// higher rows and new ones enter above row 0.
/// </summary>
public class LevelManager : MonoBehaviour
{
	public static LevelManager instance;

	public Camera gameCamera;

	public Transform GameField;

	public GameObject squarePrefab;

	public ParamTarget paramTargetPrefab;

	public Transform targetsParent;

	public PetUI petUIPrefab;

	public Transform petsParent;

	public GameObject popupTextPrefab;

	public GameObject map;

	public GameObject levelUI;

	public Text limitText;

	public Text scoreText;

	public StageScale stageScale;

	public AnimationCurve positionCurve;

	public AnimationCurve scaleCurve;

	public AnimationCurve targetScaleCurve;

	public int scoreForItem = 10;

	public LevelData curLevel;

	public GameState gameStatus;

	public LimitType limitType;

	public int colorLimit;

	public int maxRows;

	public int maxCols;

	public Square[] squaresArray = new Square[0];

	public bool DragBlocked;

	public float FallingDelay = 0.2f;

	public bool FallingDownInWork;

	public List<Item> destroyAnyway = new List<Item>();

	public Item lastDraggedItem;

	public Item lastSwitchedItem;

	public List<Item> activeItems = new List<Item>();

	public List<TargetDataProgress> targetDataProgresses = new List<TargetDataProgress>();

	public int flyCount;

	public List<PetUI> pets = new List<PetUI>();

	public Action<Square> OnItemSelected;

	private int limit;

	private int score;

	private SquareType filter;

	private Item dragItem;

	private Vector3 dragStart;

	private Sprite[] allItems;

	private Sprite[] allShadows;

	private List<Pet> petsOnMap = new List<Pet>();

	/// <summary>
	/// Moves spent lower the limit and are counted in Data.saver.moves; bought or bonus moves raise
	/// it without changing that count.
	/// </summary>
	public int Limit
	{
		get { return limit; }
		set
		{
			if (value < limit)
			{
				Data.saver.moves += limit - value;
			}
			limit = value;
		}
	}

	public GameState GameStatus
	{
		get { return gameStatus; }
		set
		{
			gameStatus = value;
			switch (value)
			{
			case GameState.Playing:
				pets.ForEach(p => p.UpdateUI());
				break;
			case GameState.RegenLevel:
				StartCoroutine(Regen());
				break;
			case GameState.Win:
				Win();
				break;
			case GameState.GameOver:
				PopUpManager.instance.Show(GameState.GameOver);
				break;
			case GameState.BoughtMoves:
				PopUpManager.instance.Close(GameState.GameOver);
				GameStatus = GameState.Playing;
				AI.instance.CheckPossibleCombines();
				break;
			case GameState.QuitLevel:
				// Leaving after a move costs a life.
				if (Data.saver.moves > 0)
				{
					Data.saver.lifes--;
				}
				GameStatus = GameState.Map;
				break;
			case GameState.Map:
				LeaveLevel();
				break;
			}
		}
	}

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		ShowMap();
	}

	/// <summary>
	/// The map's Play button: needs a life, then builds the board and starts playing.
	/// </summary>
	public void Play()
	{
		if (Data.saver.lifes <= 0)
		{
			PopUpManager.instance.Show(GameState.Lives);
			return;
		}
		LoadLevelFromInsp fromInsp = FindObjectOfType<LoadLevelFromInsp>();
		curLevel = (fromInsp != null && fromInsp.curLevel != null) ? fromInsp.curLevel : Data.consts.locations[Data.saver.location].gameStages[Data.saver.stage].levels[Data.saver.level];
		map.SetActive(false);
		levelUI.SetActive(true);
		limitType = (LimitType)curLevel.limitType;
		limit = curLevel.limitCount;
		score = 0;
		Data.saver.moves = 0;
		// The level's colours are picked from the full sprite set, put back when the level ends.
		colorLimit = curLevel.colorsSetter.itemsProportion.Length;
		allItems = Data.consts.modItems;
		allShadows = Data.consts.modItemShadows;
		Data.consts.modItems = curLevel.colorsSetter.choosedColors.Select(c => allItems[c]).ToArray();
		Data.consts.modItemShadows = curLevel.colorsSetter.choosedColors.Select(c => allShadows[c]).ToArray();
		maxCols = curLevel.mapData.width;
		maxRows = curLevel.mapData.height;
		targetDataProgresses = new List<TargetDataProgress>();
		for (int i = 0; i < curLevel.targets.Count; i++)
		{
			TargetDataProgress target = new TargetDataProgress(curLevel.targets[i]);
			target.param = Instantiate(paramTargetPrefab, targetsParent);
			Sprite sprite = (target.target == Target.COLLECT) ? Data.consts.modItems[target.collectIndex] : ((target.target == Target.INGREDIENT) ? Data.consts.ingridients[0] : null);
			target.param.Init((ParamType)target.target, i, sprite);
			targetDataProgresses.Add(target);
		}
		// The AI's move check used by GenColors answers only while playing or regenerating.
		gameStatus = GameState.RegenLevel;
		curLevel.GenColors();
		squaresArray = new Square[maxCols * maxRows];
		for (int i = 0; i < squaresArray.Length; i++)
		{
			Square square = Instantiate(squarePrefab, GameField).GetComponent<Square>();
			square.col = i % maxCols;
			square.row = i / maxCols;
			square.transform.localPosition = new Vector3(square.col - (maxCols - 1) / 2f, (maxRows - 1) / 2f - square.row, 0f);
			square.squareType = Data.consts.CastToNewSquareType((SquareTypes)curLevel.mapData.squares[i]);
			squaresArray[i] = square;
		}
		for (int i = 0; i < squaresArray.Length; i++)
		{
			Square square = squaresArray[i];
			if (curLevel.arr[square.row, square.col] != -1)
			{
				Item item = NewItem(square, square.transform.position);
				if (i < curLevel.mapData.tools.Length && curLevel.mapData.tools[i] > 0)
				{
					item.AddBonusMove();
				}
			}
		}
		foreach (Pet pet in Data.consts.pets)
		{
			if (pet.petSaver.isOpn)
			{
				PetUI petUI = Instantiate(petUIPrefab, petsParent);
				petUI.name = pet.petType.ToString();
				petUI.Init(pet);
				pets.Add(petUI);
			}
		}
		if (curLevel.HasTutorStep())
		{
			curLevel.NextTutorStep();
		}
		Data.saver.cntR++;
		AudioManager.PlayMusic(MusicID.LEVEL);
		GameStatus = GameState.Playing;
		AI.instance.CheckPossibleCombines();
	}

	/// <summary>
	/// A pooled piece placed on the square and coloured for it. A bonus move left from the piece's
	/// last use is taken off.
	/// </summary>
	private Item NewItem(Square square, Vector3 position)
	{
		Item item = ObjectPooler.instance.GetPooledObject().GetComponent<Item>();
		if (item.hasBonusMove)
		{
			item.hasBonusMove = false;
			Destroy(item.transform.Find("bonusMove").gameObject);
		}
		item.transform.position = position;
		item.square = square;
		square.item = item;
		item.Init();
		activeItems.Add(item);
		return item;
	}

	private void Update()
	{
		if (gameStatus == GameState.Map)
		{
			return;
		}
		limitText.text = Limit.ToString();
		scoreText.text = score.ToString();
		if (gameStatus != GameState.Playing)
		{
			return;
		}
		Vector3 position = gameCamera.ScreenToWorldPoint(Input.mousePosition);
		if (Input.GetMouseButtonDown(0))
		{
			Square square = GetSquareAt(position);
			if (OnItemSelected != null)
			{
				if (square != null && (square.squareType & filter) != SquareType.None)
				{
					OnItemSelected(square);
					ClearSelection();
					pets.ForEach(p => p.UpdateUI());
				}
			}
			else if (!DragBlocked && square != null && square.item != null)
			{
				dragItem = square.item;
				dragStart = position;
			}
		}
		else if (dragItem != null && Input.GetMouseButton(0))
		{
			// Half a square's drag picks the direction of the swap.
			if (Vector2.Distance(position, dragStart) > 0.5f)
			{
				if (!DragBlocked)
				{
					dragItem.SwitchDirection(dragStart - position);
				}
				dragItem = null;
			}
		}
		else if (dragItem != null)
		{
			if (!DragBlocked)
			{
				dragItem.ActivateSpecialItem();
			}
			dragItem = null;
		}
	}

	private Square GetSquareAt(Vector3 position)
	{
		Vector3 origin = squaresArray[0].transform.position;
		return GetSquare(Mathf.RoundToInt(position.x - origin.x), Mathf.RoundToInt(origin.y - position.y));
	}

	public Square GetSquare(int col, int row, bool safe = false)
	{
		if (col < 0 || row < 0 || col >= maxCols || row >= maxRows)
		{
			return null;
		}
		return squaresArray[row * maxCols + col];
	}

	/// <summary>
	/// Starts a cascade unless one is running; the running one keeps going while matches remain.
	/// </summary>
	public void FindMatches()
	{
		if (!FallingDownInWork)
		{
			StartCoroutine(FallingDown());
		}
	}

	private IEnumerator FallingDown()
	{
		FallingDownInWork = true;
		AI.instance.StopShowTip();
		List<Item> list = GetItemsToDestroy();
		do
		{
			foreach (Item item in list)
			{
				if (item.gameObject.activeSelf)
				{
					item.DestroyItem(showScore: true);
				}
			}
			yield return new WaitForSeconds(FallingDelay);
			FallingDelay = 0.2f;
			Fall();
			while (Array.Exists(squaresArray, s => s.item != null && s.item.nextSquares.Count > 0))
			{
				yield return null;
			}
			list = GetItemsToDestroy();
		}
		while (list.Count > 0);
		// Goals count only when the flying pieces arrive.
		while (flyCount > 0)
		{
			yield return null;
		}
		FallingDownInWork = false;
		lastDraggedItem = null;
		lastSwitchedItem = null;
		DragBlocked = false;
		if (targetDataProgresses.TrueForAll(t => t.isCompleted))
		{
			GameStatus = GameState.Win;
		}
		else if (Limit <= 0)
		{
			GameStatus = GameState.GameOver;
		}
		else
		{
			AI.instance.CheckPossibleCombines();
		}
	}

	/// <summary>
	/// Every piece in a line of 3 or more, the pieces in destroyAnyway and the ingredients resting
	/// on their column's lowest square. Pieces about to turn special come first, so nothing fires
	/// them in the same pass.
	/// </summary>
	private List<Item> GetItemsToDestroy()
	{
		HashSet<Item> set = new HashSet<Item>(destroyAnyway);
		destroyAnyway.Clear();
		foreach (Square square in squaresArray)
		{
			if (square.item != null)
			{
				set.UnionWith(square.FindMatches(square.item.color));
				if (square.item.currentType == ItemsTypes.INGREDIENT && !Array.Exists(squaresArray, s => s.col == square.col && s.row > square.row && s.squareType != SquareType.None))
				{
					set.Add(square.item);
				}
			}
		}
		return set.OrderBy(i => i.NextType == ItemsTypes.NONE).ToList();
	}

	/// <summary>
	/// Fills each empty square from the nearest movable piece above it, or with a new piece when
	/// nothing blocks the way up; None squares are passed through.
	/// </summary>
	private void Fall()
	{
		for (int col = 0; col < maxCols; col++)
		{
			int spawned = 0;
			for (int row = maxRows - 1; row >= 0; row--)
			{
				Square square = GetSquare(col, row);
				if (!square.CanGoInto() || square.item != null)
				{
					continue;
				}
				Square from = null;
				int r = row - 1;
				for (; r >= 0; r--)
				{
					Square above = GetSquare(col, r);
					if (above.item != null)
					{
						if (above.CanGoOut())
						{
							from = above;
						}
						break;
					}
					if (above.squareType != SquareType.None && !above.CanGoInto())
					{
						break;
					}
				}
				if (from != null)
				{
					Item item = from.item;
					for (int k = from.row + 1; k <= row; k++)
					{
						item.ChangeSquareLink(GetSquare(col, k));
					}
				}
				else if (r < 0)
				{
					Item item = NewItem(square, GetSquare(col, 0).transform.position + Vector3.up * ++spawned);
					for (int k = 0; k <= row; k++)
					{
						item.nextSquares.Add(GetSquare(col, k));
					}
				}
			}
		}
	}

	/// <summary>
	/// No move left: new colours for the plain pieces (chained, special and ingredient ones keep
	/// theirs), then play goes on.
	/// </summary>
	public void NoMatches()
	{
		GameStatus = GameState.RegenLevel;
	}

	private IEnumerator Regen()
	{
		yield return new WaitForSeconds(0.5f);
		curLevel.FillArray(curLevel.arr, true);
		foreach (Square square in squaresArray)
		{
			if (square.item != null && curLevel.arr[square.row, square.col] >= 0)
			{
				square.item.Init(curLevel.arr[square.row, square.col]);
			}
			// Later refills generate their colours instead of reading these.
			curLevel.SetItemUsed(square.row, square.col);
		}
		GameStatus = GameState.Playing;
		AI.instance.CheckPossibleCombines();
	}

	/// <summary>
	/// Saves the progress: the next level, and at a stage's end the next stage with its present
	/// waiting (needTook); opens the pets whose unlock point is reached.
	/// </summary>
	private void Win()
	{
		GameLocation location = Data.consts.locations[Data.saver.location];
		if (++Data.saver.level == location.gameStages[Data.saver.stage].levels.Length)
		{
			Data.saver.level = 0;
			Data.saver.needTook = true;
			if (++Data.saver.stage == location.gameStages.Length)
			{
				Data.saver.stage = 0;
				Data.saver.location = (Data.saver.location + 1) % Data.consts.locations.Length;
			}
		}
		foreach (UnlockableItem unlockable in Data.consts.unlockableItems)
		{
			if ((Data.saver.location, Data.saver.stage, Data.saver.level).CompareTo((unlockable.UnlockAtLocation, unlockable.UnlockAtStage, unlockable.UnlockAtLevel)) >= 0)
			{
				unlockable.newPet.petSaver.isOpn = true;
			}
		}
		Data.saver.cntR = 0;
		Data.saver.moves = 0;
		Data.consts.SaveData();
		PopUpManager.instance.Show(GameState.Win);
	}

	private void LeaveLevel()
	{
		StopAllCoroutines();
		PopUpManager.instance.CloseAll();
		TutorialController.instance.ShowTutorStep(TutorState.NONE);
		ClearSelection();
		ClearPets();
		foreach (Square square in squaresArray)
		{
			if (square.item != null)
			{
				square.item.ReleaseToPool();
			}
		}
		for (int i = 0; i < GameField.childCount; i++)
		{
			Destroy(GameField.GetChild(i).gameObject);
		}
		for (int i = 0; i < targetsParent.childCount; i++)
		{
			Destroy(targetsParent.GetChild(i).gameObject);
		}
		squaresArray = new Square[0];
		maxCols = 0;
		maxRows = 0;
		FallingDownInWork = false;
		DragBlocked = false;
		destroyAnyway.Clear();
		flyCount = 0;
		dragItem = null;
		Data.saver.moves = 0;
		Data.consts.modItems = allItems;
		Data.consts.modItemShadows = allShadows;
		levelUI.SetActive(false);
		map.SetActive(true);
		AudioManager.PlayMusic(MusicID.MAP);
		ShowMap();
	}

	/// <summary>
	/// Refreshes the map; each opened pet walks on it once and shows its new-pet reward once.
	/// </summary>
	private void ShowMap()
	{
		PresentControl.instance.UpdateUI();
		stageScale.SetNewAmount();
		foreach (Pet pet in Data.consts.pets)
		{
			if (!pet.petSaver.isOpn)
			{
				continue;
			}
			if (pet.MetaScenePrefab != null && !petsOnMap.Contains(pet))
			{
				Instantiate(pet.MetaScenePrefab);
				petsOnMap.Add(pet);
			}
			if (!pet.petSaver.isTk)
			{
				Instantiate(pet.RewardNewPet, map.transform);
				pet.petSaver.isTk = true;
			}
		}
		Data.consts.SaveData();
	}

	/// <summary>
	/// The GameOver popup's button: 5 moves for coins, then play goes on.
	/// </summary>
	public void BuyMoves()
	{
		if (ShopManager.instance.Buy(ShopLocalItems.moves5))
		{
			GameStatus = GameState.BoughtMoves;
		}
	}

	public void ClearPets()
	{
		foreach (PetUI petUI in pets)
		{
			Destroy(petUI.gameObject);
		}
		pets.Clear();
	}

	/// <summary>
	/// Lights the squares having any of the filter's flags; false when there is none.
	/// </summary>
	public bool SetFilter(SquareType squareType)
	{
		filter = squareType;
		bool found = false;
		foreach (Square square in squaresArray)
		{
			bool pass = (square.squareType & squareType) != SquareType.None;
			square.light.color = pass ? new Color(1f, 1f, 1f, 0.5f) : Color.clear;
			found |= pass;
		}
		return found;
	}

	public void ClearSelection()
	{
		OnItemSelected = null;
		foreach (Square square in squaresArray)
		{
			square.light.color = Color.clear;
		}
	}

	public bool IsTarget(Target target)
	{
		return targetDataProgresses.Exists(t => t.target == target);
	}

	public TargetDataProgress GetTarget(Target target)
	{
		return targetDataProgresses.Find(t => t.target == target);
	}

	/// <summary>
	/// The index of the unfinished goal this piece counts for: its colour for a collect goal, any
	/// ingredient for an ingredient goal; -1 for none.
	/// </summary>
	public int CheckCollectedTarget(GameObject go)
	{
		Item item = go.GetComponent<Item>();
		return targetDataProgresses.FindIndex(t => !t.isCompleted && ((t.target == Target.COLLECT && item.color == t.collectIndex) || (t.target == Target.INGREDIENT && item.currentType == ItemsTypes.INGREDIENT)));
	}

	/// <summary>
	/// The number of pieces of each level colour on the board.
	/// </summary>
	public List<int> GetCurColors()
	{
		List<int> list = new List<int>(new int[colorLimit]);
		foreach (Square square in squaresArray)
		{
			if (square.item != null && square.item.color >= 0 && square.item.color < colorLimit)
			{
				list[square.item.color]++;
			}
		}
		return list;
	}

	public int GetScoreOnStep()
	{
		return score;
	}

	public void PopupScore(int value, Vector3 position, int color)
	{
		score += value;
		foreach (TargetDataProgress target in targetDataProgresses)
		{
			if (target.target == Target.SCORE)
			{
				target.CurCount = score;
			}
		}
	}

	public void PopupText(string text, Vector3 position)
	{
		GameObject popup = Instantiate(popupTextPrefab, position, Quaternion.identity, GameField);
		popup.GetComponent<Text>().text = text;
		Destroy(popup, 0.8f);
	}

	public List<Item> GetRow(int row)
	{
		return GetItems(s => s.row == row);
	}

	public List<Item> GetColumn(int col)
	{
		return GetItems(s => s.col == col);
	}

	public List<Square> GetRowSquaresObstacles(int row)
	{
		return GetObstacles(s => s.row == row);
	}

	public List<Square> GetColumnSquaresObstacles(int col)
	{
		return GetObstacles(s => s.col == col);
	}

	/// <summary>
	/// The rhomb of a bomb: squares at most 2 steps (columns plus rows) from the centre.
	/// </summary>
	public List<Item> GetItemsRomb(Square center)
	{
		return GetItems(s => Mathf.Abs(s.col - center.col) + Mathf.Abs(s.row - center.row) <= 2);
	}

	public List<Square> GetSquaresRomb(Square center)
	{
		return GetObstacles(s => Mathf.Abs(s.col - center.col) + Mathf.Abs(s.row - center.row) <= 2);
	}

	private List<Item> GetItems(Func<Square, bool> where)
	{
		return squaresArray.Where(s => s.item != null && where(s)).Select(s => s.item).ToList();
	}

	/// <summary>
	/// Squares without a piece that still hold a block.
	/// </summary>
	private List<Square> GetObstacles(Func<Square, bool> where)
	{
		return squaresArray.Where(s => s.item == null && (s.squareType & Square.Blocks) != SquareType.None && where(s)).ToList();
	}

	/// <summary>
	/// Two rainbows swapped: every piece but the ingredients goes.
	/// </summary>
	public void DestroyDoubleBomb(int col)
	{
		destroyAnyway.AddRange(GetItems(s => s.item.currentType != ItemsTypes.INGREDIENT));
	}

	/// <summary>
	/// How even the colour counts are: the geometric over the arithmetic mean of their shares, 1
	/// when all are equal, toward 0 as they spread.
	/// </summary>
	public static float TotalDif(List<int> colors)
	{
		float sum = colors.Sum();
		return SrGeom(colors.Select(c => c / sum).ToArray()) * colors.Count;
	}

	/// <summary>
	/// Geometric mean.
	/// </summary>
	public static float SrGeom(float[] values)
	{
		float product = 1f;
		foreach (float value in values)
		{
			product *= value;
		}
		return Mathf.Pow(product, 1f / values.Length);
	}
}
