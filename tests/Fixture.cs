using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example program afresh: a clean engine, a new save folder, a fixed seed,
/// the console captured.
/// </summary>
public abstract class Fixture : IDisposable
{
	static readonly TextWriter stdout = Console.Out;
	protected readonly StringWriter Out = new StringWriter();
	protected readonly string Dir = Path.Combine(Path.GetTempPath(), "m3test-" + Guid.NewGuid().ToString("N"));

	protected Fixture()
	{
		Console.SetOut(Out);
		Directory.CreateDirectory(Dir);
	}

	public void Dispose()
	{
		Console.SetOut(stdout);
		Directory.Delete(Dir, true);
	}

	static string Root([CallerFilePath] string file = "") => Path.GetDirectoryName(Path.GetDirectoryName(file));

	static void Null(Type type, params string[] fields)
	{
		foreach (string f in fields)
			type.GetField(f, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	/// <summary>
	/// Starts (or restarts, keeping the save folder) the program and runs it to the map.
	/// </summary>
	protected void Boot(string level = null)
	{
		Start(level);
		Host.Run(1);
	}

	protected void Start(string level = null)
	{
		Host.Reset();
		Null(typeof(Assets), "consts", "saver");
		Null(typeof(Purchase), "m_StoreController", "m_StoreExtensionProvider");
		Null(typeof(PurchaseHandler), "m_StoreController", "m_StoreExtensionProvider");
		((System.Collections.IDictionary)typeof(Resources).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
		PetAgent.allPets.Clear();
		Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
		UnityEngine.Advertisements.Advertisement.NextResult = UnityEngine.Advertisements.ShowResult.Finished;
		// No request leaves the machine: a closed loopback port unless a test serves one.
		UnityEngine.Networking.UnityWebRequest.BaseAddress = "http://127.0.0.1:1";
		Assets.DataDir = Path.Combine(Root(), "data");
		Scenes.LevelFile = level == null ? null : Path.Combine(Assets.DataDir, level);
		Application.persistentDataPath = Dir;
		UnityEngine.Random.InitState(7);
		Program.Register();
		SceneManager.LoadScene("Preload");
	}

	protected static LevelManager Lm => LevelManager.instance;

	protected void Play(string level = null)
	{
		Boot(level);
		Program.Click("Play");
	}

	protected static string Screen(string key) => Program.State().TryGetValue(key, out string v) ? v : null;

	protected bool Logged(string text) => Out.ToString().Contains(text);

	protected static Item It(int col, int row) => Lm.GetSquare(col, row).item;

	/// <summary>
	/// Recolours the board: a digit is a colour, H V B X I R a line, bomb, cross bomb, ingredient or rainbow piece.
	/// </summary>
	protected static void Paint(params string[] rows)
	{
		for (int r = 0; r < rows.Length; r++)
			for (int c = 0; c < rows[r].Length; c++)
			{
				int k = "HVBXIR".IndexOf(rows[r][c]);
				Item item = It(c, r);
				if (item == null)
					continue;
				item.currentType = ItemsTypes.NONE;
				item.NextType = (ItemsTypes)(k + 1);
				item.Init(k < 0 ? rows[r][c] - '0' : 0);
			}
	}

	// No line and no move: each colour's neighbours within two cells differ.
	protected static readonly string[] NoMove = { "0123401", "2340123", "4012340", "1234012", "3401234", "0123401", "2340123" };
	// One move: (2,4) up makes 0 0 0 in row 3.
	protected static readonly string[] OneMove = { "0123401", "2340123", "4012340", "1230012", "3401234", "0123401", "2340123" };
	// (1,2) left makes four 0s in column 0.
	protected static readonly string[] FourMove = { "0123401", "0340123", "4012340", "0234012", "3401234", "0123401", "2340123" };
}
