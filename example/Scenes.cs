using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The scenes' builders: Preload (0), MetaScene (1: the map, the shop and the other popups; the level's
/// part comes from LevelScene.Build) and Intro (2).
/// </summary>
public static class Scenes
{
    public static bool Bot;
    public static string LevelFile;

    public static void Preload()
    {
        // The canvas stays inactive until the bar is assigned, so PreloadManager wakes with
        // LoadingBar set and at 0.
        var canvas = Ui.Go("Canvas", null, false);
        Ui.Label("Loading", canvas.transform, "Loading...");
        var bar = Ui.Image("LoadingBar", canvas.transform);
        bar.fillAmount = 0;
        canvas.AddComponent<PreloadManager>().LoadingBar = bar;
        canvas.SetActive(true);
    }

    public static void Intro()
    {
        var intro = Ui.Go("Intro");
        Ui.Label("IntroText", intro.transform, "Once upon a time three pets set out to collect...");
        intro.AddComponent<LoadMetaScene>();
    }

    /// <summary>
    /// Built inactive and woken in order, as a loaded scene: every serialized field is set before Awake.
    /// </summary>
    public static void Meta()
    {
        // All three roots start inactive. Components added to an inactive object do not get Awake
        // until it is activated, so every field below is set first.
        var managers = Ui.Go("Managers", null, false).transform;
        var ads = Ui.Go("Ads", null, false);
        var canvas = Ui.Go("Canvas", null, false).transform;

        var data = Ui.Add<Data>("Data", managers);
        // Assets caches both objects, so every MetaScene load gets the same Consts and Saver.
        Ui.Set(data, "constsAsset", Assets.Consts);
        Ui.Set(data, "saverAsset", Assets.Saver);

        var audio = Ui.Add<AudioManager>("AudioManager", managers);
        // Clips are loaded by enum name, so slot i belongs to the i-th enum value. A name with no
        // resource leaves a null in its slot.
        audio.soundSlots = new SoundSlots { sounds = Enum.GetNames(typeof(SoundID)).Select(Resources.Load<AudioClip>).ToArray() };
        audio.musicSlots = new MusicSlots { music = Enum.GetNames(typeof(MusicID)).Select(Resources.Load<AudioClip>).ToArray() };
        audio.MasterMixer = Resources.Load<UnityEngine.Audio.AudioMixer>("MasterMixer");
        foreach (string source in new[] { "musicSource", "soundSource", "soundSource1", "soundSource2" })
        {
            var audioSource = Ui.Add<AudioSource>(source, audio.transform);
            // Mixer groups are made by name: only musicSource goes to "Music", and the other three
            // go to "Sound".
            audioSource.outputAudioMixerGroup = new UnityEngine.Audio.AudioMixerGroup { name = source == "musicSource" ? "Music" : "Sound", audioMixer = audio.MasterMixer };
            audioSource.loop = source == "musicSource";
            // The field set on AudioManager has the same name as the child object.
            Ui.Set(audio, source, audioSource);
        }

        var particles = Ui.Add<ParticleManager>("ParticleManager", managers);
        particles.particleCasesSlots = new ParticleCasesSlots { particleCases = Enum.GetNames(typeof(ParticleCases)).Select(Particle).ToArray() };

        // One slot per GameState value, indexed by (int)state. This holds as long as the values
        // run from 0 with no gaps.
        var popUps = new GameObject[Enum.GetValues(typeof(GameState)).Length];
        Ui.Add<PopUpManager>("PopUpManager", managers).popUpSlots = new PopUpSlots { popUps = popUps };

        var shop = Ui.Add<ShopManager>("ShopManager", managers);
        Ui.Set(shop, "ShopInAppItemsEnd", new[] { "1000", "5000", "10000" }.Select(n => Bought(n + " coins")).ToArray());
        Ui.Set(shop, "ShopLocalItemsEnd", new[] { "Cat boost x5", "Rabbit boost x5", "Wolf boost x5", "5 lives", "5 moves" }.Select(Bought).ToArray());
        Ui.Add<Purchase>("Purchase", managers);
        Ui.Add<PurchaseHandler>("PurchaseHandler", managers);
        Ui.Add<PurchaseVerification>("PurchaseVerification", managers);
        Ui.Add<AnaliticsEventsManager>("Analytics", managers);
        Ui.Add<AuthController>("AuthController", managers);
        ads.AddComponent<AdsManager>();

        // The map: title, stage path, play/present, hearts, tutorial hints and the popup buttons.
        var map = Ui.Go("Map", canvas).transform;
        Ui.Label("Title", map, "Map").gameObject.AddComponent<NicerOutline>();
        var path = Ui.Go("Path", map);
        var stageScale = path.AddComponent<StageScale>();
        stageScale.content = path.transform;
        stageScale.pathPrefab = PathNode();
        stageScale.rewardSprite = Ui.Sprite("present");
        var present = map.gameObject.AddComponent<PresentControl>();
        present.playButtonGO = Ui.Button("Play", map).gameObject;
        present.playPresentGO = Ui.Button("Present", map, present.OpenPresent).gameObject;
        present.presentOnLocation = Ui.Image("PresentOnLocation", map, "present").gameObject;
        map.gameObject.AddComponent<RestoreHearts>();
        Ui.Label("HeartsTimer", map, "").gameObject.AddComponent<RestoreHeartsUI>();
        PopUpButton("OpenShop", map, GameState.Shop);
        PopUpButton("OpenLives", map, GameState.Lives);
        PopUpButton("OpenSettings", map, GameState.Settings);
        var loader = map.gameObject.AddComponent<SceneLoader>();
        // Index 2 is Intro, as Program.Register numbers the scenes.
        loader.sceneIndex = 2;
        Ui.Button("Intro", map, () => loader.LoadSceneAdditive(loader.sceneIndex));

        var tutorial = Ui.Add<TutorialController>("Tutorial", canvas);
        // Slot 0 is null, so step index 0 shows no hint.
        tutorial.steps = new[]
        {
            null,
            Hint("TutorSwap", tutorial.transform, "Swap two pieces to make a line of three"),
            Hint("TutorSpecial", tutorial.transform, "Line up four or more for a special piece"),
            Hint("TutorPet", tutorial.transform, "Press your pet, then a square: its skill is free here")
        };

        // The shop: boosts for coins (locked until the pet opens), lives, moves, coin packs, restore.
        var shopPopUp = PopUp("ShopPopUp", canvas, popUps, GameState.Shop);
        Local("BuyCat", shopPopUp, ShopLocalItems.boostCat, "Cat boost x5: 450", PetType.Cat);
        Local("BuyRabbit", shopPopUp, ShopLocalItems.boostRabbit, "Rabbit boost x5: 600", PetType.Rabbit);
        Local("BuyWolf", shopPopUp, ShopLocalItems.boostWolf, "Wolf boost x5: 750", PetType.Wolf);
        Local("BuyLives", shopPopUp, ShopLocalItems.lifes5, "5 lives: 500");
        Local("BuyMoves5", shopPopUp, ShopLocalItems.moves5, "5 moves: 500");
        InApp("Buy1000", shopPopUp, ShopInAppItems.coins1000, "1000 coins");
        InApp("Buy5000", shopPopUp, ShopInAppItems.coins5000, "5000 coins");
        InApp("Buy10000", shopPopUp, ShopInAppItems.coins10000, "10000 coins");
        Ui.Button("Restore", shopPopUp, () => Purchase.instance.RestorePurchases());
        Close("ShopClose", shopPopUp, GameState.Shop);

        // Hearts: buy one for coins or watch an ad for one.
        var livesPopUp = PopUp("LivesPopUp", canvas, popUps, GameState.Lives);
        Ui.Label("LivesText", livesPopUp, "A heart: 100 coins, or watch an ad");
        Ui.Button("BuyHeart", livesPopUp, () => ShopManager.instance.BuyHearts(1));
        var adButton = Ui.Button("WatchAd", livesPopUp);
        var adsShow = adButton.gameObject.AddComponent<AdsShow>();
        var adReward = new UnityEvent();
        adReward.AddListener(() =>
        {
            // The heart is saved right away, so it persists even if the scene changes.
            Data.saver.lifes++;
            Data.consts.SaveData();
        });
        Ui.Set(adsShow, "rewardedEvent", adReward);
        Ui.Set(adsShow, "waiter", Ui.Label("AdWaiting", adButton.transform, "Ad loading...").gameObject);
        Ui.Set(adsShow, "waiterActive", Ui.Label("AdReady", adButton.transform, "Watch an ad: +1 heart").gameObject);
        Close("LivesClose", livesPopUp, GameState.Lives);

        // The stage present's rewards.
        var rewardPopUp = PopUp("RewardPopUp", canvas, popUps, GameState.Reward);
        var rewardLinks = rewardPopUp.gameObject.AddComponent<PopUpLinks>();
        Ui.Label("RewardTitle", rewardPopUp, "Stage present!");
        rewardLinks.PetsParent = Ui.Go("RewardPets", rewardPopUp).transform;
        Ui.Button("RewardOk", rewardPopUp, () =>
        {
            rewardLinks.ClosePopUp();
            // After the reward popup closes, PresentControl refreshes the map.
            PresentControl.instance.UpdateUI();
        });

        // Settings: sound and music, the account, the privacy policy.
        var settings = PopUp("SettingsPopUp", canvas, popUps, GameState.Settings);
        var switcher = settings.gameObject.AddComponent<AudioSwitcher>();
        switcher.SoundOn = Ui.Image("SoundOnIcon", settings).gameObject;
        switcher.SoundOff = Ui.Image("SoundOffIcon", settings).gameObject;
        switcher.MusicOn = Ui.Image("MusicOnIcon", settings).gameObject;
        switcher.MusicOff = Ui.Image("MusicOffIcon", settings).gameObject;
        Ui.Button("Sound", settings, switcher.ChangeTermSound);
        Ui.Button("Music", settings, switcher.ChangeTermMusic);
        var account = settings.gameObject.AddComponent<AuthSettings>();
        Ui.Set(account, "googleSignIn", Ui.Button("Google", settings, account.SignInGoogle).gameObject);
        Ui.Set(account, "facebookSignIn", Ui.Button("Facebook", settings, account.SignInFacebook).gameObject);
        Ui.Set(account, "logOut", Ui.Button("LogOut", settings, account.LogOut).gameObject);
        account.uId = Ui.Tmp("UserId", settings, "Not signed in");
        Ui.Button("Privacy", settings, settings.gameObject.AddComponent<LinkOpener>().PrivacyClick);
        Close("SettingsClose", settings, GameState.Settings);

        // Activation order is Awake order: the managers (Data first) wake before ads and the
        // canvas.
        managers.gameObject.SetActive(true);
        ads.SetActive(true);
        canvas.gameObject.SetActive(true);

        // Must come after the canvas is active, because Build finds "Map" and "Play" with
        // GameObject.Find. It fills the same popUps array that PopUpManager already holds.
        LevelScene.Build(popUps);

        // Runs after Build so the LevelManager root is already active. The file is read from disk
        // here, not from data/.
        if (LevelFile != null)
        {
            var fromFile = Ui.Add<LoadLevelFromInsp>("LevelFromInsp");
            fromFile.lm = LevelManager.instance;
            fromFile.LoadLevel(Assets.LoadLevel(LevelFile));
        }
        // FindObjectOfType finds the AI only because Build has already added it.
        if (Bot)
            UnityEngine.Object.FindObjectOfType<AI>().allowBotMoves = true;
    }

    static ParticleSystem Particle(string name)
    {
        var go = Host.Prefab(name);
        go.AddComponent<ParticleSystemRenderer>();
        go.AddComponent<ParticleSorting>();
        go.AddComponent<StopActionDestroy>();
        return go.AddComponent<ParticleSystem>();
    }

    static GameObject Bought(string what)
    {
        // Each item gets its own prefab, and its Get button hands over the reward through
        // PopUpLinks.
        var go = Host.Prefab("Bought");
        var links = go.AddComponent<PopUpLinks>();
        Ui.Label("BoughtText", go.transform, "Bought: " + what);
        Ui.Button("Get", go.transform, links.GetReward);
        return go;
    }

    static PathUI PathNode()
    {
        var node = Host.Prefab("Node").AddComponent<PathUI>();
        node.point = Ui.Image("Point", node.transform, "chip").transform;
        node.player = Ui.Image("Player", node.transform).gameObject;
        node.reward = Ui.Go("Reward", node.transform);
        node.rewardImage = Ui.Image("RewardImage", node.reward.transform);
        node.bigChip = Ui.Sprite("bigChip");
        return node;
    }

    static GameObject Hint(string name, Transform parent, string text)
    {
        var go = Ui.Label(name, parent, text).gameObject;
        // Starts hidden, and TutorialController chooses which step to show.
        go.SetActive(false);
        return go;
    }

    static Transform PopUp(string name, Transform canvas, GameObject[] popUps, GameState state)
    {
        var go = Ui.Go(name, canvas, false);
        popUps[(int)state] = go;
        return go.transform;
    }

    static void PopUpButton(string name, Transform parent, GameState state)
    {
        var button = Ui.Button(name, parent);
        var control = button.gameObject.AddComponent<PopUpControl>();
        control.gameState = state;
        button.onClick.AddListener(control.Set);
    }

    static void Close(string name, Transform parent, GameState state)
    {
        Ui.Button(name, parent, () => PopUpManager.instance.Close(state));
    }

    static void Local(string name, Transform parent, ShopLocalItems item, string label, PetType pet = PetType.None)
    {
        var button = Ui.Button(name, parent);
        Ui.Label(name + "Text", button.transform, label);
        var buy = button.gameObject.AddComponent<BuyLocal>();
        buy.localItems = item;
        button.onClick.AddListener(buy.Buy);
        // Only pet boosts get ifPetOpened and the lock image, so lives and moves can always be
        // bought.
        if (pet != PetType.None)
        {
            buy.ifPetOpened = true;
            buy.petType = pet;
            Ui.Set(buy, "blocker", Ui.Image(name + "Lock", button.transform, "lock").gameObject);
        }
    }

    static void InApp(string name, Transform parent, ShopInAppItems item, string label)
    {
        var button = Ui.Button(name, parent);
        Ui.Label(name + "Text", button.transform, label);
        var buy = button.gameObject.AddComponent<BuyInApp>();
        buy.inAppItems = item;
        button.onClick.AddListener(buy.Buy);
    }
}

/// <summary>
/// A particle's "stop action: destroy": the effect goes away once played.
/// </summary>
public class StopActionDestroy : MonoBehaviour
{
    void Start()
    {
        // Always one second, whatever the particle system's duration.
        Destroy(gameObject, 1f);
    }
}
