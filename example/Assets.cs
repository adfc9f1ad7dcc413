using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The project's assets (consts with the levels from data/, the saver, the pets and their prefabs),
/// made once and kept across scene loads as Unity keeps assets.
/// </summary>
public static class Assets
{
    public static string DataDir;
    static Consts consts;
    static Saver saver;

    /// <summary>
    /// Built on the first read and kept until Reset clears it, so every scene load gets the same
    /// Consts instance.
    /// </summary>
    public static Consts Consts => consts ??= MakeConsts();

    /// <summary>
    /// Forgets the assets (for tests after Host.Reset, which destroys the pets' prefabs).
    /// </summary>
    public static void Reset()
    {
        // DataDir is left as it is, so the next MakeConsts reads the same folder again.
        consts = null;
        saver = null;
    }

    public static Saver Saver
    {
        get
        {
            if (saver == null)
            {
                // A fresh Saver starts with sound and music on. It lives until Reset, like the
                // consts.
                saver = ScriptableObject.CreateInstance<Saver>();
                saver.name = "Saver";
                saver.isSoundOn = true;
                saver.isMusicOn = true;
            }
            return saver;
        }
    }

    /// <summary>
    /// The data/ folder beside the working directory or the program, unless --data names one.
    /// </summary>
    static string FindData([System.Runtime.CompilerServices.CallerFilePath] string source = "")
    {
        // Searches the working directory, then the program's folder, then the folder this source
        // file was compiled in. CallerFilePath fills that path at compile time. Each start climbs
        // up to the root, and a folder counts only if it holds data/level1.json.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory, Path.GetDirectoryName(source) })
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "data", "level1.json")))
                    return Path.Combine(dir.FullName, "data");
        // Fallback when no folder matched: a relative "data" under the working directory. If that
        // folder is missing too, Directory.GetFiles in MakeConsts throws
        // DirectoryNotFoundException.
        return "data";
    }

    public static LevelData LoadLevel(string file)
    {
        var level = ScriptableObject.CreateInstance<LevelData>();
        level.name = Path.GetFileNameWithoutExtension(file);
        // FromJsonOverwrite sets only the fields the JSON names. Every other field keeps the
        // default it got from CreateInstance.
        JsonUtility.FromJsonOverwrite(File.ReadAllText(file), level);
        return level;
    }

    static Sprite[] Sprites(string prefix, params string[] names)
    {
        return names.Select(n => Ui.Sprite(prefix + n)).ToArray();
    }

    static Consts MakeConsts()
    {
        var c = ScriptableObject.CreateInstance<Consts>();
        c.name = "Consts";
        string[] colors = { "red", "green", "blue", "yellow", "purple", "orange" };
        string[] specials = { "lineH", "lineV", "bomb", "crossBomb", "rainbow" };
        c.modItems = Sprites("item_", colors);
        c.modItemShadows = Sprites("shadow_", colors);
        c.specialItems = Sprites("item_", specials);
        c.specialItemShadows = Sprites("shadow_", specials);
        c.ingridients = Sprites("item_", "acorn");
        c.ingridientShadows = Sprites("shadow_", "acorn");

        // The cat, rabbit and wolf below are these same three instances, shared by pets, the stage
        // rewards and the unlocks.
        Pet cat = MakePet(PetType.Cat), rabbit = MakePet(PetType.Rabbit), wolf = MakePet(PetType.Wolf);
        c.pets = new[] { cat, rabbit, wolf };

        // Every level file of data/, in name order: the first three make stage 1, the rest stage 2.
        DataDir ??= FindData();
        // Files sort as plain strings, not by number, so level10.json comes before level2.json.
        LevelData[] levels = Directory.GetFiles(DataDir, "level*.json").OrderBy(f => f).Select(LoadLevel).ToArray();
        c.locations = new[]
        {
            new GameLocation
            {
                // Take and Skip never throw. With two level files, stage 1 holds both and stage 2
                // gets an empty array.
                gameStages = new[]
                {
                    new GameStage { levels = levels.Take(3).ToArray(), rewards = new[] { new PetReward { pet = cat, charge = 3 }, new PetReward { pet = rabbit, charge = 2 } } },
                    new GameStage { levels = levels.Skip(3).ToArray(), rewards = new[] { new PetReward { pet = wolf, charge = 3 } } }
                }
            }
        };
        c.unlockableItems = new[]
        {
            new UnlockableItem { UnlockAtLocation = 0, UnlockAtStage = 0, UnlockAtLevel = 1, newPet = cat },
            new UnlockableItem { UnlockAtLocation = 0, UnlockAtStage = 0, UnlockAtLevel = 2, newPet = rabbit },
            new UnlockableItem { UnlockAtLocation = 0, UnlockAtStage = 1, UnlockAtLevel = 0, newPet = wolf }
        };
        return c;
    }

    static Pet MakePet(PetType type)
    {
        var pet = ScriptableObject.CreateInstance<Pet>();
        string n = type.ToString();
        pet.name = n;
        pet.petType = type;
        pet.Icon = Ui.Sprite(n + "Icon");
        pet.fullCharge = 5;

        // Shown once when the pet opens; its button takes it away.
        var newPet = Host.Prefab("NewPet" + n);
        var links = newPet.AddComponent<PopUpLinks>();
        Ui.Image("NewPetImage", newPet.transform, n + "Icon");
        Ui.Label("NewPetText", newPet.transform, "New pet: " + n + "!");
        Ui.Button("NewPetOk", newPet.transform, links.GetReward);
        pet.RewardNewPet = newPet;

        var reward = Host.Prefab("Reward" + n);
        Ui.Image("RewardIcon", reward.transform, n + "Icon");
        var present = reward.AddComponent<PresentUI>();
        Ui.Set(present, "presentCount", Ui.Tmp("RewardCount", reward.transform));
        pet.RewardPet = present;

        var ingame = Host.Prefab(n + "InGame");
        ingame.AddComponent<SpriteRenderer>().sprite = pet.Icon;
        ingame.AddComponent<Animator>();
        pet.IngamePrefab = ingame;

        // On the map: an agent wandering the ground, its picture following it and shrinking with distance.
        var walker = Host.Prefab(n + "Walker");
        // Each pet starts two units apart on x. An enum value of 1 gives x = -2, 2 gives 0, and 3
        // gives 2.
        walker.transform.position = new Vector3((int)type * 2 - 4, 0, 2);
        var agent = walker.AddComponent<NavMeshAgent>();
        agent.speed = 2f;
        var petAgent = walker.AddComponent<PetAgent>();
        petAgent.MinY = 0;
        petAgent.MaxY = 6;
        petAgent.MinXRange = 1;
        petAgent.MaxXRange = 4;
        petAgent.ActionRate = 3;
        // Taken from the enum value, so each pet type gets its own offset.
        petAgent.TimeOffset = (int)type;
        var look = Ui.Go(n + "Look", walker.transform);
        look.AddComponent<SpriteRenderer>().sprite = pet.Icon;
        var follow = look.AddComponent<FollowAgent>();
        follow.target = walker.transform;
        follow.targetAgent = agent;
        follow.Offset = new Vector3(0, 0.5f, 0);
        follow.spriteAnim = look.AddComponent<Animator>();
        var scale = look.AddComponent<ScaleWithZDistance>();
        // Full size at z 0, shrinking to 0.6 at z 6 and beyond, which is the same 0 to 6 band the
        // agent moves in (MinY, MaxY).
        scale.MaxScale = Vector3.one;
        scale.MinScale = Vector3.one * 0.6f;
        scale.MinZ = 0;
        scale.MaxZ = 6;
        pet.MetaScenePrefab = walker;
        return pet;
    }
}
