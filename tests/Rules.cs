/*
 * Checks the match-three game's rules end to end. Each test first calls Play or Boot to start a
 * level or the map, optionally paints a known board, and drives input with Program.Drag, Click or
 * Tap. It then advances simulated time with Host.Frame or Host.Run and asserts on level state,
 * saved data, screen readouts or logged lines in Out. The static Basic helper builds standalone
 * boards for calls that take a board directly, such as the AI's move search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

/// <summary>
/// The rules, branches and error paths the game rests on.
/// </summary>
public class Rules : Fixture
{
	/// <summary>
	/// Square type given to every square that Basic builds, and the type the glass and block test
	/// expects once a covering is cleared.
	/// </summary>
	const SquareType Movable = SquareType.COMMON | SquareType.HAS_ITEM | SquareType.MOVABLE_ITEM;

	/// <summary>
	/// Each string is one row, and its characters are columns, stored as b[column, row]; the width
	/// comes from the first row. A digit becomes that colour with item type value 0. A letter from
	/// HVBXIR takes its index k, item type k+1 and a colour outside the digit range: 1000 for I,
	/// 666 for the rest.
	/// </summary>
	static BasicSquare[,] Basic(params string[] rows)
	{
		var b = new BasicSquare[rows[0].Length, rows.Length];
		for (int r = 0; r < rows.Length; r++)
			for (int c = 0; c < rows[r].Length; c++)
			{
				int k = "HVBXIR".IndexOf(rows[r][c]);
				b[c, r] = new BasicSquare(c, r, k < 0 ? rows[r][c] - '0' : k == 4 ? 1000 : 666, (ItemsTypes)(k + 1), Movable);
			}
		return b;
	}

	/// <summary>
	/// With true, CheckPossibleCombines reports whether any single swap makes a line. "0010"
	/// succeeds because swapping the last two cells gives three 0s, while "0101" has no such swap.
	/// A chained cell blocks the only move, and a special piece next to a colour counts as a move.
	/// With false, the method fills totalPower and totalMatches, which are checked against fixed
	/// expected values.
	/// </summary>
	[Fact]
	public void AI_finds_moves_on_small_boards_and_rates_specials()
	{
		Play();
		var ai = AI.instance;
		Assert.True(ai.CheckPossibleCombines(true, Basic("0010")));
		Assert.True(ai.CheckPossibleCombines(true, Basic("0", "0", "1", "0")));
		Assert.True(ai.CheckPossibleCombines(true, Basic("012", "120", "001")));
		Assert.False(ai.CheckPossibleCombines(true, Basic("0101")));
		Assert.False(ai.CheckPossibleCombines(true, Basic("I")));
		var chained = Basic("0010");
		chained[3, 0].type = SquareType.CHAINS | SquareType.HAS_ITEM;
		Assert.False(ai.CheckPossibleCombines(true, chained));
		Assert.True(ai.CheckPossibleCombines(true, Basic("1H")));
		ai.CheckPossibleCombines(false, Basic("HVBXR"));
		Assert.Equal(26, ai.totalPower);
		Assert.Equal(5, ai.totalMatches);
		ai.CheckPossibleCombines(false, Basic("101", "020", "101"));
		Assert.Equal(3, ai.totalPower);
	}

	[Fact]
	public void Bot_plays_the_strongest_move()
	{
		// Bot moves are allowed for only a tenth of a second, so the bot makes exactly one move.
		// The limit drops by one to 19, and one special piece is left on the board.
		Play();
		Paint("0123401", "2300123", "4012340", "0234012", "0401234", "4023401", "0340123");
		AI.instance.allowBotMoves = true;
		AI.instance.CheckPossibleCombines();
		Host.Run(0.1f);
		AI.instance.allowBotMoves = false;
		Host.Run(3);
		Assert.Equal(19, Lm.Limit);
		Assert.Single(Lm.squaresArray, s => s.item.currentType != ItemsTypes.NONE);
	}

	/// <summary>
	/// The -2 cell is the one being placed: colour 0 is refused where it would complete three in a
	/// row or column, whether the cell is at the end or in the middle. It is allowed where the
	/// neighbours differ.
	/// </summary>
	[Fact]
	public void CanPosition_FillArray_and_GetNeedColor()
	{
		Assert.False(LevelData.CanPosition(new[,] { { 0, 0, -2 } }, 0, 2, 0));
		Assert.True(LevelData.CanPosition(new[,] { { 0, 0, -2 } }, 0, 2, 1));
		Assert.False(LevelData.CanPosition(new[,] { { 0, -2, 0 } }, 0, 1, 0));
		Assert.True(LevelData.CanPosition(new[,] { { 0, 1, -2 } }, 0, 2, 0));
		Assert.False(LevelData.CanPosition(new[,] { { 0 }, { 0 }, { -2 } }, 2, 0, 0));
		Assert.False(LevelData.CanPosition(new[,] { { -2 }, { 0 }, { 0 } }, 0, 0, 0));

		Play();
		var level = ScriptableObject.CreateInstance<LevelData>();
		level.colorsSetter = new ColorsSetter { choosedColors = new[] { 0, 1, 2, 3 }, itemsProportion = new[] { 1, 1, 1, 1 } };
		level.mapData = new MapData { width = 5, height = 5, squares = Enumerable.Repeat(1, 25).ToArray(), items = new int[25], tools = new byte[0] };
		level.mapData.squares[0] = 0;
		level.mapData.items[12] = 102;
		level.mapData.items[24] = 100;
		level.GenColors();
		int[,] a = level.arr;
		// The cell whose square is 0 reads -1, and the two item cells get the fixed values the
		// test expects.
		Assert.Equal(new[] { -1, 1, -1 }, new[] { a[0, 0], a[2, 2], a[4, 4] });
		// The string for row r is read from a[r, c], and Basic stores it back as [c, r], so both
		// index orders agree.
		var board = Basic(Enumerable.Range(0, 5).Select(r => string.Concat(Enumerable.Range(0, 5).Select(c => a[r, c] < 0 ? "I" : a[r, c].ToString()))).ToArray());
		// No cell may already start a horizontal or vertical run of three of its own colour.
		for (int r = 0; r < 5; r++)
			for (int c = 0; c < 5; c++)
				if (a[r, c] >= 0)
					Assert.False(c > 1 && a[r, c - 1] == a[r, c] && a[r, c - 2] == a[r, c] || r > 1 && a[r - 1, c] == a[r, c] && a[r - 2, c] == a[r, c]);
		Assert.True(AI.instance.CheckPossibleCombines(true, board));
		// Three colours: with this seed a cell fits no colour, and the board is started again.
		level.colorsSetter = new ColorsSetter { choosedColors = new[] { 0, 1, 2 }, itemsProportion = new[] { 1, 1, 1 } };
		level.mapData = new MapData { width = 5, height = 5, squares = Enumerable.Repeat(1, 25).ToArray(), items = new int[25], tools = new byte[0] };
		UnityEngine.Random.InitState(12);
		// GenColors runs on a worker thread so that an endless restart loop fails the test after
		// ten seconds instead of hanging it.
		Assert.True(System.Threading.Tasks.Task.Run(level.GenColors).Wait(10000));
		// After the restart, every cell has been given a colour.
		Assert.DoesNotContain(-2, level.arr.Cast<int>());

		level.UsePlayItemsProportion = true;
		level.playItemsProportion = new[] { 1, 1, 1 };
		// With equal play proportions and counts of 6, 3 and 0, colour 2 has the fewest pieces, so
		// it should be picked most often.
		var picks = Enumerable.Range(0, 300).Select(i => level.GetNeedColor(new List<int> { 6, 3, 0 })).ToList();
		Assert.True(picks.Count(p => p == 2) > picks.Count(p => p == 1) && picks.Count(p => p == 2) > picks.Count(p => p == 0));
		// The second list limits the picks to colours 0 and 1.
		Assert.DoesNotContain(2, Enumerable.Range(0, 50).Select(i => level.GetNeedColor(new List<int> { 6, 3, 0 }, new List<int> { 0, 1 })));
		// A score level whose neighbours leave no allowed colour; then a collect level keeps the allowed ones.
		Assert.InRange(level.GetNeedColor(new List<int> { 6, 3, 0 }, 1f, new List<int>()), 0, 2);
		Play("level2.json");
		Assert.DoesNotContain(2, Enumerable.Range(0, 50).Select(i => level.GetNeedColor(new List<int> { 6, 3, 0 }, 1f, new List<int> { 0, 1 })));
	}

	[Fact]
	public void FindMatches_counts_lines_of_3_4_5_and_an_L()
	{
		Play();
		// Expected counts, traced on this board. (1,0) lies in row 0's run 000, giving 3. (0,2) is
		// in 1111, giving 4. (2,4) is in 22222, giving 5. (6,2) joins row 2's 333 to column 6's
		// 333, an L of 5. (4,3) has only a vertical pair, giving 0.
		Paint("0001243", "2342403", "1111333", "3420241", "2222241", "4043014", "0340123");
		Assert.Equal(new[] { 3, 4, 5, 5, 0 }, new[] { (1, 0), (0, 2), (2, 4), (6, 2), (4, 3) }.Select(p => Lm.GetSquare(p.Item1, p.Item2).FindMatches(It(p.Item1, p.Item2).color).Count));
		// A colour that no neighbour has finds nothing.
		Assert.Empty(Lm.GetSquare(0, 2).FindMatches(666));
	}

	[Fact]
	public void Swap_of_five_makes_a_bomb_seven_a_cross_bomb_and_a_rainbow_clears_a_colour()
	{
		Play();
		Paint("0123401", "2340123", "4012340", "0030012", "3401234", "0123401", "2340123");
		// Swapping (2,4) up puts a 0 into row 3, giving 0000012, five in a row.
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Assert.Single(Lm.squaresArray, s => s.item.currentType == ItemsTypes.BOMB);
		// Here the same swap also finishes column 2 with zeros in rows 1 to 3, so five across plus
		// two more makes seven.
		Paint("0123401", "2300123", "4002340", "0030012", "3401234", "0123401", "2340123");
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Assert.Single(Lm.squaresArray, s => s.item.currentType == ItemsTypes.BOMB_CROSS);
		Paint(NoMove);
		Paint("", "", "", "123R012");
		int score = Lm.GetScoreOnStep(), zeros = Lm.squaresArray.Count(s => s.item.color == 0);
		Program.Drag(3, 3, "right");
		Host.Run(3);
		// The rainbow swap must score at least 10 for each piece of colour 0 plus the swapped
		// piece.
		Assert.True(Lm.GetScoreOnStep() >= score + 10 * (zeros + 1));
		// Three swaps in this test take the limit from 20 to 17.
		Assert.Equal(17, Lm.Limit);
	}

	[Fact]
	public void Matches_break_glass_under_and_solid_blocks_beside_and_a_bonus_piece_adds_two_moves()
	{
		Play("level3.json");
		Paint("0123401", "2340123", "1102340", "1214012", "3I012I4", "012-401", "234-123");
		// Swapping (2,3) up lines up three 1s in row 2, including this bonus piece.
		It(0, 2).AddBonusMove();
		Program.Drag(2, 3, "up");
		Host.Run(3);
		Assert.Equal(Movable, Lm.GetSquare(1, 2).squareType);
		// One move spent and two added for the bonus piece.
		Assert.Equal(31, Lm.Limit);
		Assert.Equal(2, Lm.GetTarget(Target.BLOCKS).CurCount);
		Paint("0123401", "2340123", "4012340", "1234012", "3I312I4", "011-401", "231-123");
		// Swapping (3,4) left makes a column of three 1s in rows 4 to 6 of column 2.
		Program.Drag(3, 4, "left");
		Host.Run(3);
		Assert.Equal(Movable, Lm.GetSquare(3, 6).squareType);
		Assert.Equal(4, Lm.GetTarget(Target.BLOCKS).CurCount);
		Assert.Equal(49 - 2, Lm.squaresArray.Count(s => s.item != null && s.item.currentType == ItemsTypes.NONE));
	}

	[Fact]
	public void Target_completes_once()
	{
		Play();
		var t = Lm.targetDataProgresses[0];
		// One short of 600 leaves the target open.
		t.CurCount = 599;
		Assert.False(t.isCompleted);
		t.CurCount = 600;
		t.CurCount = 700;
		Assert.True(t.isCompleted);
		// The count stops at 600 once the target is reached, and the completion log and sound
		// appear only once.
		Assert.Equal(600, t.CurCount);
		Assert.Single(Out.ToString().Split('\n'), l => l.StartsWith("[firebase] TargetReached level=1 tryCount=1 index=0 movesDone=0"));
		Assert.Single(Out.ToString().Split('\n'), l => l.StartsWith("[sound] TASK_COMPLETED"));
	}

	[Fact]
	public void Shop_needs_the_price_in_coins_and_takes_it()
	{
		Boot();
		foreach (var pet in Data.consts.pets)
			pet.petSaver.isOpn = true;
		Program.Click("OpenShop");
		// For each item, one coin short refuses the purchase and keeps the coins. The exact price
		// is then spent to zero, and the Bought popup's reward is collected when it appears.
		foreach (var (item, price) in new[] { (ShopLocalItems.boostCat, 450), (ShopLocalItems.boostRabbit, 600), (ShopLocalItems.boostWolf, 750), (ShopLocalItems.lifes5, 500), (ShopLocalItems.moves5, 500) })
		{
			Data.saver.Coins = price - 1;
			Assert.False(ShopManager.instance.Buy(item));
			Assert.Null(GameObject.Find("Bought(Clone)"));
			Assert.Equal(price - 1, Data.saver.Coins);
			Data.saver.Coins = price;
			ShopManager.instance.Buy(item);
			GameObject.Find("Bought(Clone)")?.GetComponent<PopUpLinks>().GetReward();
			Host.Frame();
			Assert.Equal(0, Data.saver.Coins);
		}
		// Each pet gains five charges, and the lives pack takes the lives from 5 to 10.
		Assert.Equal(new[] { 5, 5, 5 }, Data.consts.pets.Select(p => p.petSaver.cnt));
		Assert.Equal(10, Data.saver.lifes);
		Data.saver.Coins = 199;
		Assert.False(ShopManager.instance.BuyHearts(2));
		Data.saver.Coins = 200;
		// Two hearts cost 200 coins.
		Assert.True(ShopManager.instance.BuyHearts(2));
		Assert.Equal(12, Data.saver.lifes);
		Assert.Equal(0, Data.saver.Coins);
		// Five shop items plus the hearts make six purchase events.
		Assert.Equal(6, Out.ToString().Split('\n').Count(l => l.StartsWith("[firebase] SoftPurchase")));
	}

	[Fact]
	public void Saver_keeps_heart_time_as_ticks_and_Reset_clears_progress()
	{
		var s = ScriptableObject.CreateInstance<Saver>();
		var t = new DateTime(2024, 5, 6, 7, 8, 9);
		// The DateTime is stored as ticks in startHeart, so it survives a JsonUtility round trip.
		s.StartHeartDT = t;
		Assert.Equal(t.Ticks, s.startHeart);
		var copy = ScriptableObject.CreateInstance<Saver>();
		JsonUtility.FromJsonOverwrite(JsonUtility.ToJson(s), copy);
		Assert.Equal(t, copy.StartHeartDT);
		s.level = 2;
		s.lifes = 1;
		s.needTook = true;
		s.petSaver.Add(new PetSaver());
		s.Reset();
		// Reset restores level 0 and 5 lives, clears needTook and the pets, and sets the heart
		// time to MinValue.
		Assert.Equal((0, 5, false, 0, DateTime.MinValue), (s.level, s.lifes, s.needTook, s.petSaver.Count, s.StartHeartDT));
	}

	[Fact]
	public void Hearts_refill_each_25_minutes_passed_capped_keeping_the_rest()
	{
		Boot();
		Data.saver.lifes = 1;
		// 60.5 minutes covers two 25-minute refills, from 1 life to 3. That leaves 10.5 minutes,
		// so the countdown reads about 14:30, and the regex allows for seconds spent in the frame.
		Data.saver.StartHeartDT = DateTime.Now.AddMinutes(-60.5);
		Host.Frame();
		Assert.Equal(3, Data.saver.lifes);
		Assert.Matches("^14:[23][0-9]$", RestoreHearts.instance.Countdown);
		Data.saver.lifes = 4;
		// 60 minutes would add two lives, but the count is capped at 5 and the timer is cleared.
		Data.saver.StartHeartDT = DateTime.Now.AddMinutes(-60);
		Host.Frame();
		Assert.Equal(5, Data.saver.lifes);
		Assert.Equal(DateTime.MinValue, Data.saver.StartHeartDT);
	}

	[Fact]
	public void NicerOutline_draws_eight_shadows_then_the_text()
	{
		Boot();
		var text = Ui.Label("Outlined", null, "ab");
		text.rectTransform.sizeDelta = new Vector2(40, 20);
		text.resizeTextForBestFit = true;
		text.resizeTextMaxSize = 41;
		text.color = new Color(1, 1, 1, 0.5f);
		text.gameObject.AddComponent<NicerOutline>();
		Host.Frame();
		var v = text.vertices;
		// Two glyphs make 12 vertices per copy: eight shadow copies come first and the text copy
		// comes last, at index 96.
		Assert.Equal(9 * 12, v.Count);
		var offsets = new[] { (1, -1), (1, 1), (-1, -1), (-1, 1), (1, 0), (-1, 0), (0, -1), (0, 1) };
		for (int k = 0; k < 8; k++)
		{
			// Each shadow is the text shifted half a unit in one of eight directions, the four
			// diagonals first.
			Assert.Equal(v[96].position + new Vector3(offsets[k].Item1, offsets[k].Item2) * 0.5f, v[k * 12].position);
			// Shadow alpha is half of the text alpha of 128, which comes from the text colour's
			// 0.5.
			Assert.Equal(64, v[k * 12].color.a);
		}
		Assert.Equal(128, v[96].color.a);
	}

	[Fact]
	public void Verification_reports_error_for_empty_parameters_and_network_failures()
	{
		Boot();
		// An empty first field is rejected at once, with an Error result and no Started event.
		PurchaseVerification.instance.Request(new PurchaseInfo("", "gold_1", "t", 0, 0.99m, "USD"));
		Assert.True(Logged("[error] wrong parameters"));
		Assert.Matches(@"\[firebase\] IAPVerificationResult .*productID=gold_1 .*result=Error", Out.ToString());
		Assert.False(Logged("result=Started"));
		PurchaseVerification.instance.Request(new PurchaseInfo("app", "gold_1", "t", 0, 0.99m, "USD"));
		// The request completes asynchronously, so frames are pumped with short sleeps, up to 500
		// times, until the NetworkError result is logged.
		for (int i = 0; i < 500 && !Logged("result=NetworkError"); i++)
		{
			Host.Frame();
			System.Threading.Thread.Sleep(5);
		}
		Assert.True(Logged("result=Started"));
		Assert.True(Logged("result=NetworkError"));
	}

	[Fact]
	public void Skipped_ad_still_rewards_failed_ad_does_not()
	{
		Boot();
		Program.Click("OpenLives");
		Advertisement.NextResult = ShowResult.Skipped;
		// A skipped ad still grants the life, taking the count from 5 to 6.
		Program.Click("WatchAd");
		Assert.Equal(6, Data.saver.lifes);
		Advertisement.NextResult = ShowResult.Failed;
		Program.Click("WatchAd");
		Assert.Equal(6, Data.saver.lifes);
		Assert.True(Logged("[firebase] AdsFailed"));
		bool fellBack = false;
		var fallback = new UnityEngine.Events.UnityEvent();
		fallback.AddListener(() => fellBack = true);
		// When the ad fails, the fallback event is invoked after one frame.
		AdsManager.instance.ShowRewardedAd(new UnityEngine.Events.UnityEvent(), "rewardedVideo", null, fallback);
		Host.Frame();
		Assert.True(fellBack);
	}

	[Fact]
	public void Saved_sound_and_music_flags_reach_the_mixer_at_start()
	{
		Boot();
		Data.SoundVolume = false;
		// The second Boot reads the saved off flag, and the mixer and the settings icons follow
		// it.
		Boot();
		Assert.Equal("-80 dB (saved off)", Screen("sound"));
		Assert.Equal("0 dB (saved on)", Screen("music"));
		Program.Click("OpenSettings");
		Assert.NotNull(GameObject.Find("SoundOffIcon"));
		Assert.NotNull(GameObject.Find("MusicOnIcon"));
	}

	[Fact]
	public void Quit_needs_a_life_to_play_and_costs_one_only_after_a_move()
	{
		Play();
		// Quitting before any move costs no life and returns to the path.
		Program.Click("Quit");
		Assert.Equal(5, Data.saver.lifes);
		Assert.NotNull(Screen("path"));
		Program.Click("Play");
		Paint(OneMove);
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Program.Click("Quit");
		Assert.Equal("QuitLevel", Screen("popups"));
		Program.Click("QuitNo");
		Assert.Equal(GameState.Playing, Lm.GameStatus);
		Program.Click("Quit");
		// After a move, quitting asks for confirmation, and confirming costs one life.
		Program.Click("QuitYes");
		Assert.Equal(4, Data.saver.lifes);
		Assert.NotNull(Screen("path"));
		Data.saver.lifes = 0;
		// With no lives, Play opens the Lives popup and stays on the map.
		Program.Click("Play");
		Assert.Equal("Lives", Screen("popups"));
		Assert.Equal(GameState.Map, Lm.GameStatus);
	}

	[Fact]
	public void Tutorial_step_shows_until_the_first_move()
	{
		Play();
		Assert.NotNull(Screen("text TutorSwap"));
		Paint(OneMove);
		Program.Drag(2, 4, "up");
		Host.Run(3);
		// The tutorial hint disappears after the first swap.
		Assert.Null(Screen("text TutorSwap"));
	}

	[Fact]
	public void A_win_opens_a_pet_shown_once_that_walks_on_the_map()
	{
		Play();
		// The 590 points leave this one move to reach the 600 target seen in
		// Target_completes_once.
		Lm.PopupScore(590, Vector3.zero, 0);
		Paint(OneMove);
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Program.Click("WinContinue");
		Assert.Equal("1 *2 3+present", Screen("path"));
		Assert.Equal("New pet: Cat!", Screen("text NewPetText"));
		Assert.StartsWith("Cat x0", Screen("pets"));
		var walker = UnityEngine.Object.FindObjectOfType<PetAgent>().transform;
		var from = walker.position;
		Host.Run(8);
		Assert.NotEqual(from, walker.position);
		Program.Click("NewPetOk");
		Assert.Null(Screen("text NewPetText"));
		Boot();
		// After a reboot the new-pet message stays dismissed, but the pet stays on the map.
		Assert.Null(Screen("text NewPetText"));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType<PetAgent>());
	}

	[Fact]
	public void Infinite_skill_level_shows_infinity_and_keeps_the_charge()
	{
		Boot("level5.json");
		Data.consts.pets[0].petSaver.isOpn = true;
		Data.consts.pets[0].petSaver.cnt = 2;
		Program.Click("Play");
		Assert.Equal("∞", Screen("text PetCharges"));
		Program.Click("Cat");
		Program.Tap(3, 3);
		Host.Run(3);
		// On this level, using the cat keeps both of its charges, and no shop popup opens.
		Assert.Equal(2, Data.consts.pets[0].petSaver.cnt);
		Assert.True(Lm.GetScoreOnStep() > 0);
		Assert.DoesNotContain("Shop", Screen("popups"));
	}

	[Fact]
	public void Rabbit_breaks_chains_and_wolf_solid_blocks()
	{
		Boot("level3.json");
		foreach (var pet in Data.consts.pets)
		{
			pet.petSaver.isOpn = true;
			pet.petSaver.cnt = 1;
		}
		Program.Click("Play");
		Program.Click("Rabbit");
		// Selecting the rabbit lights the chained square at (0,6) and not its neighbour.
		Assert.True(Lm.GetSquare(0, 6).light.color.a > 0);
		Assert.Equal(0f, Lm.GetSquare(1, 6).light.color.a);
		Program.Tap(0, 6);
		Host.Run(4);
		Program.Click("Wolf");
		Program.Tap(3, 5);
		Host.Run(4);
		Assert.DoesNotContain(Lm.squaresArray, s => (s.squareType & (SquareType.CHAINS | SquareType.SOLIDBLOCK)) != 0);
		// The rabbit and the wolf each spend their charge, and the cat keeps its charge.
		Assert.Equal(new[] { 1, 0, 0 }, Data.consts.pets.Select(p => p.petSaver.cnt));
	}

	[Fact]
	public void Special_pieces_pulse_particles_sort_and_the_pool_reuses_pieces()
	{
		Play();
		// The pool's size is the same before and after the match, so cleared pieces go back to it.
		Assert.Equal(81, ObjectPooler.instance.pooledObjects.Count);
		Paint(FourMove);
		Program.Drag(1, 2, "left");
		Host.Run(0.5f);
		var particles = UnityEngine.Object.FindObjectsOfType<ParticleSorting>();
		Assert.NotEmpty(particles);
		Assert.All(particles, p => Assert.Equal(3, p.GetComponent<Renderer>().sortingOrder));
		Host.Run(2.5f);
		Assert.Equal(81, ObjectPooler.instance.pooledObjects.Count);
		var sprite = Lm.squaresArray.Single(s => s.item.currentType != ItemsTypes.NONE).item.sprRenderer.transform;
		var sizes = Enumerable.Range(0, 60).Select(i => { Host.Frame(); return sprite.localScale.x; }).ToList();
		// Over 60 frames the special piece's scale rises above 1.1 and then falls back, a pulse
		// rather than a fixed growth.
		Assert.True(sizes.Max() > 1.1f && sizes.Last() < sizes.Max());
	}
}
