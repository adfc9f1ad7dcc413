using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The level's part of MetaScene: LevelManager with its prefabs, camera and field, the AI, the
/// difficulty slider, the item pool, the level UI and the level popups.
/// </summary>
public static class LevelScene
{
	public static void Build(GameObject[] popUps)
	{
		GameObject map = GameObject.Find("Map");
		Transform canvas = map.transform.parent;
		Transform prefabs = Ui.PrefabHolder("LevelPrefabs", false);
		GameObject root = Ui.Go("LevelManager", null, false);
		LevelManager lm = root.AddComponent<LevelManager>();
		lm.map = map;
		lm.stageScale = UnityEngine.Object.FindObjectOfType<StageScale>();
		lm.gameCamera = Ui.Add<Camera>("GameCamera", root.transform);
		lm.gameCamera.orthographicSize = 8f;
		lm.gameCamera.transform.position = new Vector3(0f, 0f, -10f);
		lm.GameField = Ui.Go("GameField", root.transform).transform;
		lm.positionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		// Zero at both ends and 0.2 at the midpoint.
		lm.scaleCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.2f), new Keyframe(1f, 0f));
		lm.targetScaleCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		Ui.Add<AI>("AI", root.transform);
		SliderDif slider = Ui.Add<SliderDif>("SliderDif", root.transform);
		slider.slider = slider.gameObject.AddComponent<Slider>();
		ObjectPooler pool = Ui.Add<ObjectPooler>("ItemPool", root.transform);
		// shouldExpand lets the pool grow past its first 81 items.
		pool.itemsToPool.Add(new ObjectPoolItem { objectToPool = ItemPrefab(prefabs), amountToPool = 81, shouldExpand = true });

		GameObject square = Ui.Go("Square", prefabs);
		square.AddComponent<SpriteRenderer>().sprite = Ui.Sprite("square");
		Square sq = square.AddComponent<Square>();
		sq.light = Ui.Add<SpriteRenderer>("Light", square.transform);
		sq.light.color = Color.clear;
		lm.squarePrefab = square;

		ParamTarget target = Ui.Add<ParamTarget>("Target", prefabs);
		target.text = Ui.Label("TargetName", target.transform, "");
		target.image = Ui.Image("TargetImage", target.transform, "target");
		target.image.enabled = false;
		target.value = Ui.Tmp("TargetLeft", target.transform);
		target.completed = Ui.Image("TargetDone", target.transform, "check");
		target.completed.gameObject.SetActive(false);
		lm.paramTargetPrefab = target;

		// A pet's button; LevelManager names each clone after its pet type.
		PetUI pet = Ui.Add<PetUI>("Pet", prefabs);
		pet.gameObject.AddComponent<Image>();
		pet.gameObject.AddComponent<Button>().onClick.AddListener(pet.UsePower);
		pet.skin = Ui.Go("PetSkin", pet.transform).transform;
		pet.icon = Ui.Image("PetIcon", pet.transform);
		pet.chargesCount = Ui.Label("PetCharges", pet.transform, "");
		lm.petUIPrefab = pet;
		lm.popupTextPrefab = Ui.Label("PopupText", prefabs, "").gameObject;

		GameObject ui = Ui.Go("LevelUI", canvas, false);
		lm.levelUI = ui;
		lm.limitText = Ui.Label("Moves", ui.transform, "");
		lm.scoreText = Ui.Label("Score", ui.transform, "");
		lm.targetsParent = Ui.Go("Targets", ui.transform).transform;
		lm.petsParent = Ui.Go("Pets", ui.transform).transform;
		Button quit = Ui.Button("Quit", ui.transform);
		quit.onClick.AddListener(quit.gameObject.AddComponent<QuitControl>().Quit);

		Transform win = PopUp("WinPopUp", canvas, popUps, GameState.Win, "Level complete!");
		Ui.Button("WinContinue", win, () => LevelManager.instance.GameStatus = GameState.Map);
		Transform lose = PopUp("LosePopUp", canvas, popUps, GameState.GameOver, "Out of moves!");
		lose.gameObject.AddComponent<LosePopUp>();
		Ui.Label("BuyMovesText", Ui.Button("BuyMoves", lose, lm.BuyMoves).transform, "5 moves: 500 coins");
		Ui.Button("GiveUp", lose, () => LevelManager.instance.GameStatus = GameState.QuitLevel);
		Transform quitPopUp = PopUp("QuitPopUp", canvas, popUps, GameState.QuitLevel, "Quit the level? You lose a life.");
		Ui.Button("QuitYes", quitPopUp, () => LevelManager.instance.GameStatus = GameState.QuitLevel);
		Ui.Button("QuitNo", quitPopUp, () => PopUpManager.instance.Close(GameState.QuitLevel));

		GameObject.Find("Play").GetComponent<Button>().onClick.AddListener(lm.Play);
		root.SetActive(true);
	}

	static GameObject ItemPrefab(Transform prefabs)
	{
		GameObject go = Ui.Go("Item", prefabs);
		go.tag = "Item";
		Item item = go.AddComponent<Item>();
		item.anim = go.AddComponent<Animation>();
		item.offsetCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f);
		item.sprRenderer = Ui.Add<SpriteRenderer>("Sprite", go.transform);
		item.sprShadowRenderer = Ui.Add<SpriteRenderer>("Shadow", go.transform);
		// The pulse of a special piece; the class is internal to the game's assembly.
		Component effect = item.sprRenderer.gameObject.AddComponent(Type.GetType("ItemEffectController, Game"));
		Ui.Set(effect, "startScale", Vector3.one);
		Ui.Set(effect, "endScale", Vector3.one * 1.15f);
		Ui.Set(effect, "scaleSpeed", 5f);
		Ui.Set(effect, "scaleRate", 0.5f);
		Ui.Set(item, "itemEffect", effect);
		return go;
	}

	static Transform PopUp(string name, Transform canvas, GameObject[] popUps, GameState state, string text)
	{
		GameObject go = Ui.Go(name, canvas, false);
		// The popup's index is its GameState value, so this array is the one PopUpManager already
		// holds. A second popup for the same state would replace the first.
		popUps[(int)state] = go;
		Ui.Label(name + "Text", go.transform, text);
		return go.transform;
	}

	/// <summary>
	/// The board for `show`: a cell is its piece (colour number, H/V line, B bomb, X cross bomb, R
	/// rainbow, I ingredient, . none) then its square (g glass, i ice, c chains, # solid, T thriving),
	/// + for a bonus move, * when lit for a pet and ~ while the hint pulses it; a blank cell has no square.
	/// </summary>
	public static string Describe()
	{
		LevelManager lm = LevelManager.instance;
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("moves " + lm.Limit + ", score " + lm.GetScoreOnStep() + ", " + lm.gameStatus);
		foreach (TargetDataProgress t in lm.targetDataProgresses)
			sb.AppendLine("target " + t.target + (t.target == Target.COLLECT ? " colour " + t.collectIndex : "") + ": " + Math.Max(0, t.collectCount - t.CurCount) + " left");
		sb.AppendLine("colours: " + string.Join(", ", Data.consts.modItems.Select((s, i) => i + " " + s.name)));
		// The header opens with five spaces to match the row labels padded to five, and each
		// column is padded to four like the cells.
		sb.AppendLine("     " + string.Concat(Enumerable.Range(0, lm.maxCols).Select(c => c.ToString().PadRight(4))));
		for (int row = 0; row < lm.maxRows; row++)
		{
			sb.Append(("row" + row).PadRight(5));
			for (int col = 0; col < lm.maxCols; col++)
				sb.Append(Cell(lm.GetSquare(col, row)).PadRight(4));
			sb.AppendLine();
		}
		// Drops the final newline and the padding at the end of the last row.
		return sb.ToString().TrimEnd();
	}

	// The pieces the AI's hint is pulsing (its list is private).
	static readonly FieldInfo hint = typeof(AI).GetField("animatedItems", BindingFlags.NonPublic | BindingFlags.Instance);

	static string Cell(Square s)
	{
		// A square of type None prints as four blanks once padded.
		if (s.squareType == SquareType.None)
			return "";
		Item item = s.item;
		string text = item == null ? "." : item.currentType switch
		{
			ItemsTypes.HORIZONTAL_STRIPPED => "H",
			ItemsTypes.VERTICAL_STRIPPED => "V",
			ItemsTypes.BOMB => "B",
			ItemsTypes.BOMB_CROSS => "X",
			ItemsTypes.RAINBOW => "R",
			ItemsTypes.INGREDIENT => "I",
			_ => item.color.ToString()
		};
		SquareType t = s.squareType;
		// Only the first matching flag is shown, in this order. A square with both GLASS and ICE
		// prints "g".
		text += t.HasFlag(SquareType.GLASS) ? "g" : t.HasFlag(SquareType.ICE) ? "i" : t.HasFlag(SquareType.CHAINS) ? "c" : t.HasFlag(SquareType.SOLIDBLOCK) ? "#" : t.HasFlag(SquareType.THRIVINGBLOCK) ? "T" : "";
		if (item != null && item.hasBonusMove)
			text += "+";
		// Square prefabs start with Color.clear (alpha 0), so any alpha above zero means something
		// lit the square.
		if (s.light.color.a > 0f)
			text += "*";
		// Marked only when the piece last played "tip1" and is still in the AI's list. A piece
		// that pulsed earlier but has left the hint gets no "~". AI.instance must exist here.
		if (item != null && item.anim.lastPlayed == "tip1" && ((List<Item>)hint.GetValue(AI.instance)).Contains(item))
			text += "~";
		return text;
	}
}
