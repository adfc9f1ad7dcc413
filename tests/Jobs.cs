/*
 * Plays the example game through one xUnit fact per player-facing feature, and every fact starts
 * the game with the Fixture helpers Start, Boot or Play. Tests give input with Program.Click, Drag
 * and Tap, advance the engine with Host.Run and Host.Frame, and read results from Program.State's
 * screen keys, LevelManager, Data's saver and consts, the save file and the captured console.
 * Boards are recoloured with Paint and the NoMove, OneMove and FourMove layouts, so which swaps
 * form lines and how many moves remain are known in advance.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// One test per thing the game does for a player, through the example program.
/// </summary>
public class Jobs : Fixture
{
	[Fact]
	public void Start_loading_bar_map_and_intro()
	{
		// Start only loads the Preload scene and runs no time, so the loading bar can be sampled
		// partway through.
		Start();
		var bar = UnityEngine.Object.FindObjectOfType<PreloadManager>().LoadingBar;
		Host.Run(0.2f);
		Assert.InRange(bar.fillAmount, 0.05f, 0.9f);
		Host.Run(1);
		Assert.Equal("MetaScene", SceneManager.GetActiveScene().name);
		// A fresh save puts the star on level 1; in the restart test a saved level of 2 puts it on
		// 3.
		Assert.Equal("*1 2 3+present", Screen("path"));
		Assert.Contains("Play", Screen("buttons"));
		Program.Click("Intro");
		Host.Run(0.5f);
		Assert.NotNull(Screen("text IntroText"));
		// The intro text is still shown 10.3 s after the click and is gone by 10.8 s.
		Host.Run(9.8f);
		Assert.NotNull(Screen("text IntroText"));
		Host.Run(0.5f);
		Assert.Null(Screen("text IntroText"));
		Assert.Equal("*1 2 3+present", Screen("path"));
	}

	[Fact]
	public void Play_builds_board_with_a_move_and_no_line()
	{
		Boot();
		Data.consts.pets[0].petSaver.isOpn = true;
		Program.Click("Play");
		// 49 is the full 7 by 7 board, the size the Paint layouts cover.
		Assert.Equal(49, Lm.squaresArray.Count(s => s.item != null));
		Assert.All(Lm.squaresArray, s => Assert.Empty(s.FindMatches(s.item.color)));
		// Here the call only checks that some move exists; other tests call it without the flag to
		// arm the hint, the reshuffle or the bot.
		Assert.True(AI.instance.CheckPossibleCombines(true));
		Assert.Equal("20", Screen("text Moves"));
		Assert.Equal("600", Screen("text TargetLeft"));
		Assert.Equal("0", Screen("text PetCharges"));
		Assert.Contains("Cat", Screen("buttons"));
	}

	[Fact]
	public void Swap_clears_line_refills_and_spends_a_move_else_slides_back()
	{
		Play();
		Paint(OneMove);
		// On OneMove, swapping (0,0) and (1,0) forms no line, so the pieces slide back, the fail
		// sound plays and no move is spent.
		Program.Drag(0, 0, "right");
		Host.Run(1);
		Assert.Equal(new[] { 0, 1 }, new[] { It(0, 0).color, It(1, 0).color });
		Assert.True(Logged("[sound] FAIL_MATCH"));
		Assert.Equal(20, Lm.Limit);
		// (2,4) holds a 0 and (2,3) holds a 3, so this swap turns row 3 into 1 2 0 0 0 1 2, which
		// is a line of three 0s.
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Assert.Equal(19, Lm.Limit);
		Assert.True(Lm.GetScoreOnStep() >= 30);
		// Every square holds an item with no pending nextSquares, so the refill has settled.
		Assert.Equal(49, Lm.squaresArray.Count(s => s.item != null && s.item.nextSquares.Count == 0));
		Assert.False(Lm.DragBlocked);
	}

	[Fact]
	public void Four_in_a_line_makes_a_line_piece_that_fires_on_tap()
	{
		Play();
		Paint(FourMove);
		// Moving the 0 at (1,2) to (0,2) gives four 0s in rows 0 to 3 of column 0, and this
		// vertical four is expected to yield a horizontal line piece.
		Program.Drag(1, 2, "left");
		Host.Run(3);
		var line = Lm.squaresArray.Single(s => s.item.currentType == ItemsTypes.HORIZONTAL_STRIPPED);
		int score = Lm.GetScoreOnStep();
		Program.Tap(line.col, line.row);
		Host.Run(3);
		// The swap and the tap each spend one move, so the limit goes from 20 to 19 to 18.
		Assert.Equal(18, Lm.Limit);
		Assert.True(Lm.GetScoreOnStep() >= score + 70);
		Assert.DoesNotContain(Lm.squaresArray, s => s.item.currentType == ItemsTypes.HORIZONTAL_STRIPPED);
	}

	[Fact]
	public void Hint_after_4s_reshuffle_and_bot()
	{
		Play();
		Paint(OneMove);
		// Without the flag the check arms the hint, which is not shown at 3.9 s but plays on both
		// pieces of the (2,4) up move by 4.1 s.
		AI.instance.CheckPossibleCombines();
		Host.Run(3.9f);
		Assert.NotEqual("tip1", It(2, 4).anim.lastPlayed);
		Host.Run(0.2f);
		Assert.Equal("tip1", It(2, 4).anim.lastPlayed);
		Assert.Equal("tip1", It(2, 3).anim.lastPlayed);
		// With no move on the board, the check reshuffles within a second, the game stays Playing
		// and a move exists afterwards.
		Paint(NoMove);
		AI.instance.CheckPossibleCombines();
		Host.Run(1);
		Assert.Equal(GameState.Playing, Lm.GameStatus);
		Assert.True(AI.instance.CheckPossibleCombines(true));
		AI.instance.allowBotMoves = true;
		AI.instance.CheckPossibleCombines();
		Host.Run(3);
		Assert.True(Lm.Limit < 20);
	}

	[Fact]
	public void Goal_counts_down_win_saves_lose_buys_moves()
	{
		Play();
		// With one move left, the matching swap spends it while the score is below the 600 target,
		// so GameOver opens.
		Lm.Limit = 1;
		Paint(OneMove);
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Assert.Equal("GameOver", Screen("popups"));
		Data.saver.Coins = 500;
		// BuyMoves takes all 500 coins, turns 0 moves into 5 and resumes play.
		Program.Click("BuyMoves");
		Host.Run(1);
		Assert.Equal(5, Lm.Limit);
		Assert.Equal(0, Data.saver.Coins);
		Assert.Equal(GameState.Playing, Lm.GameStatus);
		Assert.Equal("", Screen("popups"));
		// This adds just enough to bring the score to 590, which leaves 10 of the 600 target, so
		// the same one-move line as before then wins.
		Lm.PopupScore(590 - Lm.GetScoreOnStep(), Vector3.zero, 0);
		Host.Frame();
		Assert.Equal("10", Screen("text TargetLeft"));
		Paint(OneMove);
		Program.Drag(2, 4, "up");
		Host.Run(3);
		Assert.Equal("Win", Screen("popups"));
		Assert.Contains("\"level\":1", File.ReadAllText(Data.SavePath));
	}

	[Fact]
	public void Cat_boost_spends_a_charge_and_without_charge_opens_shop()
	{
		Boot();
		Data.consts.pets[0].petSaver.isOpn = true;
		Data.consts.pets[0].petSaver.cnt = 1;
		Program.Click("Play");
		Program.Click("Cat");
		Assert.True(Lm.GetSquare(3, 3).light.color.a > 0);
		Program.Tap(3, 3);
		Assert.Equal("0", Screen("text PetCharges"));
		Host.Run(3);
		Assert.True(Lm.GetScoreOnStep() > 0);
		Program.Click("Cat");
		Assert.Equal("Shop", Screen("popups"));
	}

	[Fact]
	public void Coin_shop_lives_and_boost_through_its_pop_up()
	{
		Boot();
		Data.saver.Coins = 1000;
		Program.Click("OpenShop");
		Assert.Contains("BuyCat(locked)", Screen("buttons"));
		Program.Click("BuyLives");
		Assert.Equal(10, Data.saver.lifes);
		Assert.Equal(500, Data.saver.Coins);
		Data.consts.pets[0].petSaver.isOpn = true;
		Program.Click("ShopClose");
		Program.Click("OpenShop");
		// BuyCat only opens a pop-up; the coins and charges change on Get, which takes 450 coins
		// and leaves 5 charges.
		Program.Click("BuyCat");
		Assert.Equal(500, Data.saver.Coins);
		Program.Click("Get");
		Assert.Equal(5, Data.consts.pets[0].petSaver.cnt);
		Assert.Equal(50, Data.saver.Coins);
	}

	[Fact]
	public void Coin_pack_unpaid_fails_approved_pays_through_Get()
	{
		Boot();
		Program.Click("OpenShop");
		Program.Click("Buy1000");
		Host.Frame();
		Assert.True(Logged("OnPurchaseFailed: FAIL"));
		Assert.True(Logged("[firebase] IAPStarted"));
		Assert.Equal(0, Data.saver.Coins);
		TestStore.ApproveNextPurchase();
		Program.Click("Buy1000");
		Host.Frame();
		Assert.True(Logged("[firebase] IAPFinished"));
		// An approved purchase still adds no coins until Get is clicked, which takes the balance
		// from 0 to 1000.
		Assert.Equal(0, Data.saver.Coins);
		Program.Click("Get");
		Assert.Equal(1000, Data.saver.Coins);
		Program.Click("Restore");
		Assert.True(Logged("RestorePurchases FAIL. Not supported"));
	}

	[Fact]
	public void Receipt_verification_success_and_test_product()
	{
		int port;
		// Binding port 0 lets the system pick a free port, which is then released for the
		// HttpListener because its prefix needs a fixed port.
		using (var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0))
		{
			probe.Start();
			port = ((IPEndPoint)probe.LocalEndpoint).Port;
		}
		using var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		string form = null;
		// The server answers one request: it keeps the posted form and replies with the single
		// byte '1'.
		server.BeginGetContext(r =>
		{
			var ctx = server.EndGetContext(r);
			form = new StreamReader(ctx.Request.InputStream).ReadToEnd();
			ctx.Response.OutputStream.Write(new[] { (byte)'1' });
			ctx.Response.Close();
		}, null);
		Boot();
		// This is set after Boot because Start points web requests at a closed loopback port.
		UnityEngine.Networking.UnityWebRequest.BaseAddress = "http://127.0.0.1:" + port;
		TestStore.ApproveNextPurchase();
		Program.Click("OpenShop");
		Program.Click("Buy5000");
		// The request goes over a real socket, so frames are pumped with 5 ms sleeps, up to 500
		// times, until the success line is logged.
		for (int i = 0; i < 500 && !Logged("result=Success"); i++)
		{
			Host.Frame();
			Thread.Sleep(5);
		}
		Assert.True(Logged("result=Started"));
		Assert.Matches(@"\[firebase\] IAPVerificationResult .*productID=gold_2 .*result=Success", Out.ToString());
		Assert.Contains("pId=gold_2", form);
		TestStore.ApproveNextPurchase();
		PurchaseHandler.BuyProductID(PurchaseHandler.kProductId);
		Host.Frame();
		Assert.True(Logged("ProcessPurchase: PASS. Product: 'com.khd.flurrysdk.testpurchase'"));
	}

	[Fact]
	public void Rewarded_ad_button_ready_and_reward_on_finish()
	{
		Boot();
		Program.Click("OpenLives");
		Assert.Contains("WatchAd", Screen("buttons"));
		Assert.DoesNotContain("WatchAd(locked)", Screen("buttons"));
		Assert.NotNull(Screen("text AdReady"));
		Program.Click("WatchAd");
		Assert.Equal(6, Data.saver.lifes);
		Assert.True(Logged("[firebase] AdsWatched"));
	}

	[Fact]
	public void Analytics_event_reaches_all_four_services()
	{
		Boot();
		Program.Click("OpenShop");
		foreach (string service in new[] { "firebase", "facebook", "flurry", "devtodev" })
			Assert.True(Logged("[" + service + "] ShopWindowShown sender=ManualClick"), service);
	}

	[Fact]
	public void Lives_refill_after_25_minutes_with_countdown()
	{
		Boot();
		Data.saver.lifes = 4;
		Host.Frame();
		Assert.Matches("^2[45]:[0-5][0-9]$", Screen("text HeartsTimer"));
		// StartHeartDT is compared with the wall clock, so it is set 25.5 minutes back instead of
		// running the engine that long.
		Data.saver.StartHeartDT = DateTime.Now.AddMinutes(-25.5);
		Host.Run(0.05f);
		Assert.Equal(5, Data.saver.lifes);
		Assert.Equal("Full", Screen("text HeartsTimer"));
	}

	[Fact]
	public void Sound_and_music_switches_icons_mixer_and_save()
	{
		Boot();
		Program.Click("OpenSettings");
		Program.Click("Sound");
		Assert.NotNull(GameObject.Find("SoundOffIcon"));
		Assert.Null(GameObject.Find("SoundOnIcon"));
		Assert.Equal("-80 dB (saved off)", Screen("sound"));
		Assert.Contains("\"isSoundOn\":false", File.ReadAllText(Data.SavePath));
		Program.Click("Music");
		Assert.NotNull(GameObject.Find("MusicOffIcon"));
		Assert.Equal("-80 dB (saved off)", Screen("music"));
		Program.Click("Music");
		Assert.NotNull(GameObject.Find("MusicOnIcon"));
		Assert.Equal("0 dB (saved on)", Screen("music"));
	}

	[Fact]
	public void Stage_present_gives_pet_rewards()
	{
		Boot();
		Data.saver.stage = 1;
		Data.saver.needTook = true;
		PresentControl.instance.UpdateUI();
		Assert.DoesNotContain("Play", Screen("buttons"));
		Program.Click("Present");
		Assert.Equal("Reward", Screen("popups"));
		Assert.Equal("x3", Screen("text RewardCount"));
		Assert.Equal("x2", Screen("text RewardCount#2"));
		Assert.Equal(3, Data.consts.pets[0].petSaver.cnt);
		Assert.Equal(2, Data.consts.pets[1].petSaver.cnt);
		Program.Click("RewardOk");
		Assert.Contains("Play", Screen("buttons"));
		Assert.Contains("\"needTook\":false", File.ReadAllText(Data.SavePath));
	}

	[Fact]
	public void Progress_coins_and_pets_survive_a_restart()
	{
		Boot();
		Data.saver.level = 2;
		Data.consts.pets[0].petSaver.cnt = 4;
		Data.saver.Coins = 700;
		// A second Boot keeps the same save folder, so the coins, level and charges set on the
		// live save are expected back after the restart.
		Boot();
		Assert.Equal("700", Screen("coins"));
		Assert.Equal("1 2 *3+present", Screen("path"));
		Assert.StartsWith("Cat(locked) x4", Screen("pets"));
	}

	[Fact]
	public void Account_anonymous_google_facebook_logout()
	{
		Boot();
		Program.Click("OpenSettings");
		Assert.StartsWith("UserId: anonymous-", Screen("text UserId"));
		Assert.Contains("Google", Screen("buttons"));
		Assert.DoesNotContain("LogOut", Screen("buttons"));
		Program.Click("Google");
		Host.Frame();
		Assert.Equal("player@example.com", Screen("text UserId"));
		// Once signed in, LogOut is the only one of the three account buttons still shown.
		Assert.Equal(new[] { "LogOut" }, Screen("buttons").Split(' ').Where(b => b == "LogOut" || b == "Google" || b == "Facebook"));
		Program.Click("LogOut");
		Assert.Contains("Facebook", Screen("buttons"));
		Program.Click("Facebook");
		Assert.Equal("player@example.com", Screen("text UserId"));
	}

	[Fact]
	public void Title_outline_mesh_and_privacy_link()
	{
		Boot();
		Assert.Equal(9 * 3 * 6, GameObject.Find("Title").GetComponent<UnityEngine.UI.Text>().vertices.Count);
		Program.Click("OpenSettings");
		Program.Click("Privacy");
		Assert.True(Logged("[log] OpenURL http://studio.example/privacy-policy"));
	}
}
