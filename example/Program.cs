using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

/// <summary>
/// The host: registers the scenes, starts Preload, then plays typed commands one a line and prints
/// what changed on the screen.
/// </summary>
public static class Program
{
    const string Help = "commands: wait SECONDS | show | click NAME | drag COL ROW left|right|up|down | tap COL ROW | quit";

    public static void Main(string[] args)
    {
        // Options are read left to right. Each option that takes a value consumes the next
        // argument.
        for (int i = 0; i < args.Length; i++)
        {
            switch (args[i])
            {
                case "--save": Application.persistentDataPath = args[++i]; break;
                // Seeded before any scene is built, so everything the scenes draw from Random
                // follows from N.
                case "--seed": UnityEngine.Random.InitState(int.Parse(args[++i])); break;
                case "--bot": Scenes.Bot = true; break;
                case "--level": Scenes.LevelFile = args[++i]; break;
                case "--data": Assets.DataDir = args[++i]; break;
                case "--quiet": Debug.Enabled = false; break;
                // An unknown option prints the usage and exits before any scene is registered or
                // loaded.
                default:
                    Console.WriteLine("options: --save DIR | --seed N | --bot | --level FILE | --data DIR | --quiet");
                    return;
            }
        }
        // Runs after --save is applied. It creates any missing parent folders and does nothing if
        // the folder already exists.
        Directory.CreateDirectory(Application.persistentDataPath);

        Register();
        SceneManager.LoadScene("Preload");
        // One frame runs so Preload's objects exist before the first snapshot.
        Host.Frame();

        Console.WriteLine(Help);
        var before = State();
        foreach (var kv in before)
            Console.WriteLine(kv.Key + ": " + kv.Value);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Empty entries are dropped, so repeated spaces do no harm. A blank line is skipped
            // without an echo and without a diff.
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
                continue;
            Console.WriteLine("> " + line);
            try
            {
                switch (w[0])
                {
                    case "quit": return;
                    case "wait": Host.Run(float.Parse(w[1], CultureInfo.InvariantCulture)); break;
                    case "show": Show(); break;
                    case "click": Click(w[1]); break;
                    case "drag": Drag(int.Parse(w[1]), int.Parse(w[2]), w[3]); break;
                    case "tap": Tap(int.Parse(w[1]), int.Parse(w[2])); break;
                    default: Console.WriteLine(Help); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine(Help);
            }
            // Prints keys that are new or changed, then keys that have disappeared as "(gone)".
            // The new snapshot then becomes the baseline for the next command.
            var after = State();
            foreach (var kv in after)
                if (!before.TryGetValue(kv.Key, out string old) || old != kv.Value)
                    Console.WriteLine(kv.Key + ": " + kv.Value);
            foreach (var kv in before)
                if (!after.ContainsKey(kv.Key))
                    Console.WriteLine(kv.Key + ": (gone)");
            before = after;
        }
    }

    internal static void Register()
    {
        SceneManager.Register("Preload", 0, Scenes.Preload);
        SceneManager.Register("MetaScene", 1, Scenes.Meta);
        SceneManager.Register("Intro", 2, Scenes.Intro);
    }

    /// <summary>
    /// Any state other than Map counts as an open level, including popups shown over it.
    /// </summary>
    static bool LevelOpen => LevelManager.instance != null && LevelManager.instance.gameStatus != GameState.Map;

    /// <summary>
    /// What the screen shows, as named lines; `show` prints them all, other commands what changed.
    /// </summary>
    internal static Dictionary<string, string> State()
    {
        var s = new Dictionary<string, string>();
        var preload = UnityEngine.Object.FindObjectOfType<PreloadManager>();
        if (preload != null)
            s["loading bar"] = preload.LoadingBar.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
        if (Data.saver != null && Data.consts != null && UnityEngine.Object.FindObjectOfType<Data>() != null)
        {
            s["coins"] = Data.saver.Coins.ToString();
            s["lives"] = Data.saver.lifes + "/" + Data.consts.capOfLife;
            if (RestoreHearts.instance != null)
                s["next life"] = RestoreHearts.instance.Countdown;
            if (AudioManager.instance != null)
                foreach (string n in new[] { "Sound", "Music" })
                    s[n.ToLower()] = (AudioManager.instance.MasterMixer.GetFloat(n + "Volume", out float db) ? db + " dB" : "unset")
                        + ((n == "Sound" ? Data.saver.isSoundOn : Data.saver.isMusicOn) ? " (saved on)" : " (saved off)");
            s["pets"] = string.Join(" ", Data.consts.pets.Select(p => p.petType + (p.petSaver.isOpn ? "" : "(locked)") + " x" + p.petSaver.cnt));
        }
        var switcher = UnityEngine.Object.FindObjectOfType<AudioSwitcher>();
        if (switcher != null)
            s["audio icons"] = string.Join(" ", new[] { switcher.SoundOn, switcher.SoundOff, switcher.MusicOn, switcher.MusicOff }.Where(g => g.activeSelf).Select(g => g.name));
        var stageScale = UnityEngine.Object.FindObjectOfType<StageScale>();
        if (stageScale != null && !LevelOpen)
        {
            // GetComponentsInChildren also returns deeper nodes, so the filter keeps only direct
            // children of content.
            var nodes = stageScale.content.GetComponentsInChildren<PathUI>().Where(p => p.transform.parent == stageScale.content);
            // Nodes are numbered from 1. "*" marks the node showing the player marker.
            s["path"] = string.Join(" ", nodes.Select((p, i) => (p.player.activeSelf ? "*" : "") + (i + 1) + (p.reward.activeSelf ? "+present" : "")));
        }
        if (PopUpManager.instance != null)
            s["popups"] = string.Join(" ", Enumerable.Range(0, PopUpManager.instance.popUpSlots.popUps.Length)
                .Where(i => PopUpManager.instance.popUpSlots.popUps[i] && PopUpManager.instance.popUpSlots.popUps[i].activeInHierarchy)
                .Select(i => ((GameState)i).ToString()));
        var texts = new Dictionary<string, int>();
        foreach (var g in UnityEngine.Object.FindObjectsOfType<Graphic>())
        {
            string text = g is Text t ? t.text : g is TextMeshProUGUI tmp ? tmp.text : null;
            if (text == null || !g.enabled || text == "")
                continue;
            string key = "text " + g.name;
            // Texts with the same name are numbered: three labels named Title give "text Title",
            // "text Title#2" and "text Title#3".
            texts[key] = texts.TryGetValue(key, out int n) ? n + 1 : 1;
            s[texts[key] > 1 ? key + "#" + texts[key] : key] = text;
        }
        s["buttons"] = string.Join(" ", Buttons().Select(b => b.name + (b.interactable ? "" : "(locked)")));
        return s;
    }

    static IEnumerable<Button> Buttons()
    {
        return UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled);
    }

    static void Show()
    {
        if (LevelOpen)
            Console.WriteLine(LevelScene.Describe());
        foreach (var kv in State())
            Console.WriteLine(kv.Key + ": " + kv.Value);
        foreach (var agent in UnityEngine.Object.FindObjectsOfType<PetAgent>())
            Console.WriteLine("walking: " + agent.name + " at " + agent.transform.position + " " + agent.agentState);
    }

    internal static void Click(string name)
    {
        // Prefers an interactable button with that name. A locked one is picked only so the
        // message can say it is locked.
        var button = Buttons().FirstOrDefault(b => b.name == name && b.interactable) ?? Buttons().FirstOrDefault(b => b.name == name);
        if (button == null || !button.interactable)
        {
            Console.WriteLine(button == null ? "no active button " + name : name + " is locked");
            return;
        }
        button.onClick.Invoke();
        Host.Frame();
    }

    static Vector3 ScreenPoint(int col, int row)
    {
        var lm = LevelManager.instance;
        var square = lm.GetSquare(col, row);
        // An off-board square throws IndexOutOfRangeException, which Main reports as the help
        // text.
        if (square == null)
            throw new IndexOutOfRangeException();
        return lm.gameCamera.WorldToScreenPoint(square.transform.position);
    }

    /// <summary>
    /// Presses on the square, moves one square's width that way over a few frames, releases.
    /// </summary>
    internal static void Drag(int col, int row, string dir)
    {
        if (!LevelOpen)
        {
            Console.WriteLine("no level open");
            return;
        }
        Vector3 from = ScreenPoint(col, row);
        var lm = LevelManager.instance;
        // The step is the on-screen distance to the first neighbour that exists, so at least one
        // neighbour must exist.
        float step = new[] { lm.GetSquare(col + 1, row), lm.GetSquare(col - 1, row), lm.GetSquare(col, row + 1), lm.GetSquare(col, row - 1) }
            .Where(q => q != null).Select(q => Vector3.Distance(from, lm.gameCamera.WorldToScreenPoint(q.transform.position))).First();
        Vector3 delta = dir == "left" ? Vector3.left : dir == "right" ? Vector3.right : dir == "up" ? Vector3.up : dir == "down" ? Vector3.down : throw new FormatException();
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        Host.Frame();
        for (int i = 1; i <= 4; i++)
        {
            // Moves in quarters: i = 1 to 4 gives 0.25, 0.5, 0.75 and then a full square's width.
            Input.mousePosition = from + delta * step * i / 4;
            Host.Frame();
        }
        Input.SetMouseButton(0, false);
        Host.Frame();
    }

    internal static void Tap(int col, int row)
    {
        if (!LevelOpen)
        {
            Console.WriteLine("no level open");
            return;
        }
        Input.mousePosition = ScreenPoint(col, row);
        // Press and release happen on separate frames, so input handling sees both the down and
        // the up.
        Input.SetMouseButton(0, true);
        Host.Frame();
        Input.SetMouseButton(0, false);
        Host.Frame();
    }
}
