/*
 * Checks the campaign loop. Logging in fetches progress into the level manager's slots, menu
 * canvases let the player pick a world and a level, and starting a level instantiates its
 * addressable prefab. Finishing a race reports the objectives to the in-process GameServer.Store,
 * which unlocks the next level or chapter. Builders registered in Engine.SceneBuilders run when
 * SceneManager loads that scene name, so Begin must run before any Play load, and Chapters must
 * run before any level prefab is loaded. Finish builds a small scene holding the finish-line parts
 * and calls DataCollector directly.
 */
using System.Linq;
using GameBackend;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CampaignTests : EngineTest
{
    /// <summary>
    /// Read anew on each use, so it follows any swap of New_LevelManager.Instance.
    /// </summary>
    static New_LevelManager Levels => New_LevelManager.Instance;

    /// <summary>Logs in; the login asks for the player's progress, which fills the level slots.</summary>
    static Player Begin()
    {
        var player = LogIn();
        // The first City level is unlocked only once the progress reply has been applied.
        WaitFor(() => Levels.LevelHolder.City[0].unlocked);
        Engine.SceneBuilders["Play"] = Play;
        return player;
    }

    static LevelProgress Stored(Player p, int chapter, int number)
    {
        // Chapter and Number count from 1, and Single throws unless exactly one stored level
        // matches.
        lock (GameServer.Store) return GameServer.Store.Progress[p.ProgressId].Levels.Single(l => l.Chapter == chapter && l.Number == number);
    }

    /// <summary>
    /// The server's completed flags, one per objective.
    /// </summary>
    static bool[] Stars(LevelProgress level) => level.Objectives.Select(o => o.Completed).ToArray();

    /// <summary>
    /// The client's flags for the level just played.
    /// </summary>
    static bool[] Marked() => Levels.CurrentLevelData.objective.Select(o => o.completed).ToArray();

    /// <summary>The level manager's chapters as its prefab holds them; every level prefab is an addressable of the build.</summary>
    static void Chapters()
    {
        // Chapter order is City, Desert, Space; each holds ten prefabs registered under keys like
        // DESERT3, which the tests find as DESERT3(Clone) once loaded.
        Levels.ChapterData = new[] { WorldType.CITYDAY, WorldType.DESERT, WorldType.SPACE }.Select(world =>
        {
            var chapter = ScriptableObject.CreateInstance<LevelScriptableobject>();
            chapter.Levels = Enumerable.Range(1, 10).Select(n =>
            {
                Engine.Assets[$"{world}{n}"] = Engine.CreatePrefab($"{world}{n}");
                return new AssetReferenceGameObject($"{world}{n}");
            }).ToArray();
            return new LoadingChapters { chapterName = world, Chapter = chapter };
        }).ToArray();
    }

    /// <summary>The "Play" scene: the level starter, the level number banner and the game-over panel.</summary>
    static void Play()
    {
        var scene = new SceneBuilder();
        SceneBuilder.Add<StartLevel>(scene.Object("StartLevel"));
        var banner = scene.Object("LevelNumberCanvas");
        SceneBuilder.Add<LevelNumberDisplay>(banner, new { TMP_LevelNumber = FirstScreen.Text(scene, banner, "LevelNumber"), Canvas = banner });
        var panel = scene.Object("GameOverPanel");
        var over = SceneBuilder.Add<GameOver>(panel, new { gameoverPanel = panel });
        // The restart and menu buttons are set after GameOver is added, since they call its
        // methods.
        SceneBuilder.Set(over, new { restartBtn = FirstScreen.Button(scene, panel, "RestartButton", over.RestartGame), menuBtn = FirstScreen.Button(scene, panel, "MenuButton", over.LoadMenu) });
        scene.Wake();
    }

    /// <summary>What the finish line hands on: the player's car, the race clock and the position board (the Hud ranks three AI cars, position - 1 of them ahead), then DataCollector.</summary>
    static void Finish(int position, float seconds, int powerUps)
    {
        var scene = new SceneBuilder();
        var car = scene.Object("Finish");
        var spark = scene.Prefab("Spark");
        // The player stands at 25, short of the finish line at 100.
        car.transform.position = new Vector3(25f, 0f);
        SceneBuilder.Add<PlayerCar>(car, new { sparkFX = spark, powerupCounter = powerUps }).enabled = false;
        SceneBuilder.Add<Countdown>(car, new { passedTime = seconds }).enabled = false;
        scene.Object("StartLine").tag = "StartLine";
        var line = scene.Object("FinishLine");
        line.transform.position = new Vector3(100f, 0f);
        SceneBuilder.Add<FinishLine>(line).enabled = false;
        var ai = Enumerable.Range(1, 3).Select(i =>
        {
            var go = scene.Object("Ai" + i);
            // An AI car whose index is below position stands at 50, ahead of the player, and the
            // rest at 0: position 3 puts Ai1 and Ai2 ahead and Ai3 behind.
            go.transform.position = new Vector3(i < position ? 50f : 0f, 0f);
            var aiCar = SceneBuilder.Add<AICar>(go, new { sparkFX = spark });
            // Being disabled, the AI cars get no Update from Unity, so their positions stay as
            // placed.
            aiCar.enabled = false;
            return aiCar;
        }).ToArray();
        SceneBuilder.Add<Hud>(car, new
        {
            a_Ai = ai, t_Speed = FirstScreen.Text(scene, car, "Speed"), t_Progresss = FirstScreen.Text(scene, car, "Progress"), t_pos = FirstScreen.Text(scene, car, "Position"),
            i_LeftSpeed = SceneBuilder.Add<Image>(scene.Object("LeftGauge", car)), i_RightSpeed = SceneBuilder.Add<Image>(scene.Object("RightGauge", car)),
        });
        scene.Wake();
        // One engine step runs before DataCollector reads the race.
        Engine.Step();
        Levels.DataCollector();
    }

    /// <summary>The persistent canvas manager with the campaign canvases of the Home scene: world carousel and level cards.</summary>
    static void Menu()
    {
        var scene = new SceneBuilder();
        var root = scene.Object("CanvasManager");
        var fade = scene.Object("FadeCanvas", root);
        SceneBuilder.Add<Image>(scene.Object("Fade", fade));
        var worlds = scene.Object("CampaignCanvas", root, false);
        var levels = scene.Object("LevelCanvas", root, false);
        var manager = SceneBuilder.Add<New_CanvasManager>(root, new
        {
            FadeCanvas = fade, fadeEffect = SceneBuilder.Add<Animator>(fade), garageCanvas = scene.Object("Garage", root),
            campaignCanvas = worlds, levelCanvas = levels,
        });
        FirstScreen.Button(scene, root, "PlayButton", manager.PlayGame);
        FirstScreen.Button(scene, levels, "GoButton", manager.LoadLevel);

        var content = scene.Object("Worlds", worlds);
        var campaign = SceneBuilder.Add<CampaignManager>(worlds, new
        {
            contentPanel = content.transform, sampleListItem = content.transform, HLG = SceneBuilder.Add<HorizontalLayoutGroup>(worlds),
            shine = scene.Object("WorldShine", worlds), frame = scene.Object("WorldFrame", worlds),
        });
        var carousel = SceneBuilder.Add<CampaignCanvas>(worlds, new { LevelData = new System.Collections.Generic.List<LevelDatabase>() });
        // Each world button selects the world, updates the carousel with the enum's name and opens
        // the level canvas, in listener order.
        var buttons = new[] { ("City", WorldType.CITYDAY), ("Desert", WorldType.DESERT), ("Space", WorldType.SPACE) }.Select(w =>
        {
            var go = scene.Object(w.Item1, content);
            SceneBuilder.Add<Image>(go);
            var button = SceneBuilder.Add<Button>(go);
            button.onClick.AddListener(() => campaign.SelectedWorld(w.Item1));
            button.onClick.AddListener(() => carousel.LevelUpdate(w.Item2.ToString()));
            button.onClick.AddListener(() => manager.LevelCanvas(true));
            carousel.LevelData.Add(new LevelDatabase { levelType = w.Item2, Obj_Level = go });
            return button;
        }).ToArray();
        SceneBuilder.Add<ChapterSelection>(worlds, new
        {
            levelButtons = buttons, nextButton = SceneBuilder.Add<Button>(scene.Object("NextWorld", worlds)),
            previousButton = SceneBuilder.Add<Button>(scene.Object("PreviousWorld", worlds)),
        });

        var canvasLevel = SceneBuilder.Add<CanvasLevel>(levels, new
        {
            shine = scene.Object("LevelShine", levels), frame = scene.Object("LevelFrame", levels), sizeFitter = SceneBuilder.Add<ContentSizeFitter>(levels),
        });
        var cards = new Levelobj[10];
        for (int i = 0; i < cards.Length; i++)
        {
            var card = scene.Object("Card" + i, levels);
            var panel = scene.Object("Goals" + i, card, false);
            var goals = Enumerable.Range(0, 3).Select(k => new Objective
            {
                txt_Objective = FirstScreen.Text(scene, panel, $"Goal{card.name}{k}"), MainStar = scene.Object("Star" + k, panel), go_star = scene.Object("NoStar" + k, panel),
            }).ToArray();
            SceneBuilder.Add<LevelDataPanel>(panel, new { Objectives = goals, canvasLevel });
            var rect = card.GetComponent<RectTransform>();
            cards[i] = SceneBuilder.Add<Levelobj>(card, new
            {
                level = rect, txt_lvl = FirstScreen.Text(scene, card, "CardText" + i), objectivePanel = panel, lockPanel = scene.Object("Lock" + i, card),
                Completed = scene.Object("Done" + i, card), active = scene.Object("Active" + i, card), objective = goals,
            });
            // The copy keeps each button's own index; capturing i would give every lambda its
            // final value, 10.
            int n = i;
            // Selecting a card also scales it up.
            FirstScreen.Button(scene, card, "LevelButton" + i, () => { canvasLevel.SelctedLevel(n); canvasLevel.ScaleUP(rect); });
        }
        // levobjs is assigned before Wake so the level canvas has its cards when it starts.
        SceneBuilder.Set(canvasLevel, new { levobjs = cards });
        scene.Wake();
    }

    [Fact]
    public void ProgressFillsTheLevelSlotsAndTheCardsOfTheChosenWorldShowWhichAreLocked()
    {
        Begin();
        var city = Levels.LevelHolder.City;
        // Only City 1 starts unlocked.
        Assert.Equal(new[] { true, false, false }, new[] { city[0].unlocked, city[1].unlocked, Levels.LevelHolder.Desert[0].unlocked });
        Assert.Equal(new[] { EnumObjective.POSITION, EnumObjective.TIME, EnumObjective.POWERUP_USED }, city[0].objective.Select(o => o.Objective));
        // City 1's time limit is 107 s.
        Assert.Equal(107f, city[0].objective[1].ObjectiveDetailCounter);
        // Level numbers are two-digit strings.
        Assert.Equal("01", Levels.LevelHolder.Desert[0].level);

        Menu();
        // Registers the selection scene that the play button loads.
        Engine.SceneBuilders["SelectionScreen"] = () =>
        {
            var scene = new SceneBuilder();
            var canvas = scene.Object("SelectionCanvas");
            var selection = SceneBuilder.Add<SelectionScreenCanvas>(canvas, new { SinglePlayercanvas = scene.Object("SinglePlayer", canvas, false) });
            FirstScreen.Button(scene, canvas, "CampaignButton", selection.CampaignButton);
            scene.Wake();
        };
        Click("PlayButton");
        // 0.1 s is enough for the play button's scene change, and FadeCanvas is no longer active.
        Engine.Run(0.1f);
        Assert.Equal("SelectionScreen", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.Find("FadeCanvas"));
        Click("CampaignButton");
        Engine.Step();
        // The City button stays disabled until PreviousWorld is clicked.
        Assert.False(SceneBuilder.Find<Button>("City").interactable);
        Click("PreviousWorld");
        Click("City");
        Assert.Equal(WorldType.CITYDAY, Levels.WorldType);

        Assert.Equal(("01", "10"), (Text("CardText0"), Text("CardText9")));
        // Lock0 is hidden and Lock1 shown while only level 1 is unlocked.
        Assert.Null(GameObject.Find("Lock0"));
        Assert.NotNull(GameObject.Find("Lock1"));
        var levels = Levels;
        levels.LevelHolder.City[1].unlocked = true;
        New_LevelManager.Instance = null; // the level canvas shown without a level manager keeps the levels it holds
        var canvas = GameObject.Find("LevelCanvas");
        // Toggling the canvas makes Unity call its disable and enable handlers again, which
        // redraws the locks from the levels it holds.
        canvas.SetActive(false);
        canvas.SetActive(true);
        Assert.Null(GameObject.Find("Lock1"));
        New_LevelManager.Instance = levels;
        // Card 0 selects level 1 and shows its first goal.
        Click("LevelButton0");
        Assert.Equal("Finish in position 3 or better", Text("GoalCard00"));
        Assert.Equal(1, Levels.levelToLoad);
        // Go loads the Play scene.
        Click("GoButton");
        Engine.Step();
        Assert.Equal("Play", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void StartingALevelInstantiatesItsPrefabAndShowsItsNumberForThreeSeconds()
    {
        Begin();
        Chapters();
        // The level manager holds TimeAttack while PlayerPrefs holds Campaign; the level still
        // loads from the Desert chapter.
        Levels.WorldType = WorldType.DESERT;
        Levels.levelToLoad = 3;
        Levels.CurrentGameMode = GameModeType.TimeAttack;
        PlayerPrefs.SetInt("SelectedGameMode", (int)GameModeType.Campaign);
        var scene = new SceneBuilder();
        var ui = SceneBuilder.Add<UIManager>(scene.Object("UI"));
        FirstScreen.Button(scene, ui.gameObject, "RaceButton", () => ui.LoadScene("Play"));
        scene.Wake();

        Click("RaceButton");
        Engine.Run(0.1f);
        // Level 3 loads the DESERT3 prefab, and the current data is Desert[2], counted from zero.
        Assert.NotNull(GameObject.Find("DESERT3(Clone)"));
        Assert.Same(Levels.LevelHolder.Desert[2], Levels.CurrentLevelData);
        Assert.Equal("Level 3", Text("LevelNumber"));
        // fuel_left reads 4 after this one start; the last test reads 3 after a start and a
        // restart.
        Assert.Equal(4, GameDataManager.instance.DataHolder.data.fuel_left);
        // The level banner is gone after 3 s.
        Engine.Run(3f);
        Assert.Null(GameObject.Find("LevelNumberCanvas"));
    }

    [Fact]
    public void AWonRaceSavesItsStarsAndTheNextProgressShowsTheNextLevelUnlocked()
    {
        var player = Begin();
        Chapters();
        Levels.WorldType = WorldType.CITYDAY;
        SceneManager.LoadScene("Play");
        Engine.Run(0.1f);

        // First place in 60 s with one power-up meets all three City 1 goals.
        Finish(1, 60f, 1);
        WaitFor(() => Stored(player, 1, 2).Unlocked);
        Assert.Equal(new[] { true, true, true }, Stars(Stored(player, 1, 1)));
        Assert.True(Stored(player, 1, 1).Completed);
        // The reward is 60 coins, and the store's coin total must then read 560.
        Assert.Equal("60", Levels.CoinReward);
        Assert.Equal(560f, player.Coins);

        // LoadNextLevel moves on to City 2.
        Levels.LoadNextLevel();
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("CITYDAY2(Clone)"));
        Assert.Equal("Level 2", Text("LevelNumber"));
        // With this client connected to another host, Event_Home still returns to Home, and City 2
        // shows unlocked.
        var client = new GameObject("NetworkManager").AddComponent<UnityTransport>().gameObject.AddComponent<NetworkManager>();
        new GameObject("OtherPlayer").AddComponent<UnityTransport>().gameObject.AddComponent<NetworkManager>().StartHost();
        Assert.True(client.StartClient() && client.IsClient); // joined another player's game
        Levels.Event_Home();
        WaitFor(() => Levels.LevelHolder.City[1].unlocked);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FinishingTheTenthLevelUnlocksTheNextChapter()
    {
        var player = Begin();
        // Level 10 is unlocked directly in the store.
        lock (GameServer.Store) Stored(player, 1, 10).Unlocked = true;
        Chapters();
        Levels.WorldType = WorldType.CITYDAY;
        Levels.levelToLoad = 10;
        SceneManager.LoadScene("Play");
        Engine.Run(0.1f);

        // Second place with five power-ups fails level 10: the reward is "0", the level is not
        // completed and chapter 2 stays locked.
        Finish(2, 60f, 5);
        WaitFor(() => Levels.CoinReward == "0");
        Assert.False(Stored(player, 1, 10).Completed || Stored(player, 2, 1).Unlocked);
        SceneManager.LoadScene("Play");
        Engine.Run(0.1f);
        // First place completes level 10 and unlocks chapter 2, stored as UnlockedChapters 1 and
        // 2.
        Finish(1, 60f, 5);
        WaitFor(() => Stored(player, 2, 1).Unlocked);
        lock (GameServer.Store) Assert.Equal(new[] { 1, 2 }, GameServer.Store.Progress[player.ProgressId].UnlockedChapters);
        // ReqPlayerLevelData fetches progress again, unlocking Desert 1 but not Space 1.
        Levels.ReqPlayerLevelData();
        WaitFor(() => Levels.LevelHolder.Desert[0].unlocked);
        Assert.False(Levels.LevelHolder.Space[0].unlocked);

        // From City 10 the next level is Desert 1; with levelToLoad set to 10 again, the next one
        // is Space 1.
        Levels.LoadNextLevel();
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("DESERT1(Clone)"));
        Levels.levelToLoad = 10;
        Levels.LoadNextLevel();
        Engine.Run(0.1f);
        Assert.NotNull(GameObject.Find("SPACE1(Clone)"));
    }

    [Fact]
    public void EachObjectiveIsMissedAtItsLimitAndMetWithinItAndALostRaceKeepsTheNextLevelLocked()
    {
        var player = Begin();
        Chapters();
        Menu();
        Levels.WorldType = WorldType.CITYDAY;
        SceneManager.LoadScene("Play");
        Engine.Run(0.1f);

        // City 1: finish 3rd or better, under 107 s, one power-up.
        Finish(4, 107f, 0);
        // Fourth place, exactly 107 s and no power-up each miss: the time goal needs less than
        // 107, and 106.9 below passes.
        Assert.Equal(new[] { false, false, false }, Marked());
        WaitFor(() => Levels.CoinReward == "0");
        Assert.False(Stored(player, 1, 1).Completed || Levels.LevelHolder.City[0].Completed);
        // Restart reloads Play, leaving fuel at 3, and City 2 stays locked after the lost race.
        Click("RestartButton");
        WaitFor(() => Levels.isloaded);
        Assert.Equal(3, GameDataManager.instance.DataHolder.data.fuel_left);
        Assert.False(Stored(player, 1, 2).Unlocked);

        // Third place, 106.9 s and one power-up meet all three goals.
        Finish(3, 106.9f, 1);
        Assert.Equal(new[] { true, true, true }, Marked());
        WaitFor(() => Stored(player, 1, 2).Unlocked);
        Assert.Equal(new[] { true, true, true }, Stars(Stored(player, 1, 1)));
        // The menu button returns to Home.
        Click("MenuButton");
        Engine.Step();
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
    }
}
