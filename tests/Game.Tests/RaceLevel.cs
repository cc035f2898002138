/*
 * Builds the race level that the race tests run in. Build creates the managers kept from earlier
 * scenes and the player and AI car prefabs. It then registers BuildLevel as the builder of the
 * "Play" scene and loads that scene, so the camera, lanes, finish line, HUD, menus, game manager,
 * AI spawners and power-up box are made on load. The static scene field is the SceneBuilder in
 * use, and Make, Prefab and the other helpers create into it, so BuildLevel's new builder receives
 * everything after it. StartRace then steps frames until the countdown ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>A race level: the managers kept from the earlier scenes, then the "Play" scene with the level's objects, named for the tests.</summary>
public abstract class RaceLevel : EngineTest
{
    /// <summary>
    /// The finish line's x position. Tests place cars just short of it or at half of it.
    /// </summary>
    protected const float Finish = 300f;
    /// <summary>
    /// Lane y positions from bottom to top. The player spawns in Lanes[1] and the AI spawners use
    /// lanes 0, 2 and 3.
    /// </summary>
    protected static readonly float[] Lanes = { -3f, -1f, 1f, 3f };
    /// <summary>
    /// Six car levels in which level i has maxHealth 100 + 10i and topSpeed 10 + i. For example,
    /// index 1 gives 110 health and top speed 11, which the tests use for both the player's and the
    /// AIs' level.
    /// </summary>
    protected static readonly Carstat[] Stats = Enumerable.Range(0, 6).Select(i => new Carstat
    {
        maxHealth = 100 + 10 * i, topSpeed = 10 + i, accleration = 8, acclerationTime = 3, DeacclerationTime = 2,
    }).ToArray();
    static SceneBuilder scene;

    /// <summary>
    /// Returns null once the car has been destroyed, which the game-over test checks.
    /// </summary>
    protected static PlayerCar Car => Object.FindObjectOfType<PlayerCar>();
    /// <summary>
    /// First throws if no AI carries that profile name, for example before the spawners have run.
    /// </summary>
    protected static AICar Ai(string name) => Object.FindObjectsOfType<AICar>().First(a => a.AiProfileName == name);

    /// <summary>The race from its first frame to the end of the countdown, when the car starts to drive.</summary>
    protected static PlayerCar StartRace(params string[] powerUps)
    {
        Build(powerUps);
        // Stops early when the countdown completes. After 600 frames it returns anyway and does
        // not fail.
        for (int frame = 0; frame < 600 && !Object.FindObjectOfType<Countdown>().isCountDownComplete; frame++) Engine.Step();
        return Car;
    }

    protected static void Build(params string[] powerUps)
    {
        scene = new SceneBuilder();
        var spark = scene.Prefab("Spark");
        // The property names match PlayerCar's weapon fields, which are filled in further down.
        var weapons = new
        {
            rocketPrefab = Prefab("Rocket", "Rocket", typeof(BoxCollider2D)),
            electricBallPrefab = Prefab("ElectricBall", "ElectricBall", typeof(CircleCollider2D), typeof(SpriteRenderer), typeof(ElectricBall)),
            greaseSpill = Prefab("Grease", "Grease", typeof(BoxCollider2D)),
            bombPrefab = Prefab("Bomb", "Bomb", typeof(Animator), typeof(BoxCollider2D), typeof(AudioSource), typeof(Bomb)),
        };
        SceneBuilder.Set(weapons.bombPrefab.GetComponent<Bomb>(), new { bombIdleDuration = 10f });

        // The player's car has six children before a power-up box joins it as the seventh; the AI's car has four.
        var car = Prefab("PlayerCar", "Player", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CarStats), typeof(NetworkObject), typeof(AudioSource));
        GameObject front = Make("FrontWheel", car), back = Make("BackWheel", car), fx = Make("FX", car);
        Add<AudioSourceTag>(car);
        Add<PlayerCar>(car, new
        {
            carlane = 1, sparkFX = spark, frontWheel = front, backWheel = back, frontTyre = Add<SpriteRenderer>(front), backTyre = Add<SpriteRenderer>(back),
            shieldPrefab = Make("Shield", car, false), nitroPrefab = Make("Nitro", car, false), shockEffect = Make("Shock", car, false),
            dpsEffect = Make("DPS", fx, false), healthVFX = Make("Health", fx, false), frontshootingPoint = front.transform, backshootingPoint = back.transform,
        });
        SceneBuilder.Set(car.GetComponent<PlayerCar>(), weapons);

        var ai = Prefab("AiCar", "Enemy", typeof(SpriteRenderer), typeof(Animator), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(CarStats), typeof(AudioSource));
        GameObject aiFront = Make("FrontWheel", ai), aiBack = Make("BackWheel", ai), canvas = Make("Canvas", ai), aiFx = Make("FX", ai);
        Add<AiCarCanvas>(canvas, new { img_Powerup = Img("PowerUpIcon", canvas) });
        Add<AICar>(ai, new
        {
            sparkFX = spark, healthBar = Img("AiHealthBar", canvas), frontWheel = aiFront, backWheel = aiBack, frontTyre = Add<SpriteRenderer>(aiFront),
            backTyre = Add<SpriteRenderer>(aiBack), audioSource = ai.GetComponent<AudioSource>(), healthVFX = Make("Health", aiFx, false), healthBoost = 20f,
            shieldPrefab = Make("Shield", aiFx, false), nitroPrefab = Make("Nitro", aiFx, false), shockEffect = Make("Shock", aiFx, false), carUpSpeed = 3f,
        });

        // Kept from the earlier scenes: the garage's chosen car (level 2), the level's objectives, network and audio.
        var chosen = new Car { id = "race-car", carName = "Racer", CarLevel = 1, SelectedCar = true, carstatsHolder = new CarstatsHolder { level = Stats },
            playerCar = new AssetReferenceGameObject(car), aiCar = new AssetReference(ai) };
        // The objectives come from the first City level.
        var levels = FirstScreen.Levels();
        Add<GameDataManager>(Make("GameDataManager"), new { Link = FirstScreen.LoadLink() });
        Add<New_LevelManager>(Make("LevelManager"), new { LevelHolder = levels, CurrentLevelData = levels.City[0] });
        // The chosen car is both the only car on offer and the only one owned.
        Add<SpawnManager>(Make("SpawnManager"), new { Cars = new[] { chosen }, OwnedCar = new List<Car> { chosen } });
        GameObject canvases = Make("CanvasManager"), fade = Make("FadeCanvas", canvases, false);
        Img("Fade", fade);
        // The fade canvas starts inactive and has its own Animator as the fade effect.
        Add<New_CanvasManager>(canvases, new { currentcarArrey = new[] { chosen }, garageCanvas = Make("Garage", canvases, false), FadeCanvas = fade, fadeEffect = Add<Animator>(fade) });
        // NetworkManager sits on the same object as its UnityTransport.
        Add<NetworkManager>(Add<UnityTransport>(Make("NetworkManager")).gameObject);
        // The SFX level of 0.8 is the volume the race tests expect on the finish line's audio
        // source.
        Add<AudioManager>(Make("AudioManager"), new { SFXsliderValue = 0.8f, MusicsliderValue = 0.5f });
        // Waking here makes the managers exist before the Play scene loads and looks for them.
        scene.Wake();

        var list = ScriptableObject.CreateInstance<PowerUpList>();
        // With no names given, the box offers only "Shield". Each name becomes a PowerUp with a
        // blank 8×8 sprite as its icon.
        list.powerUps = (powerUps.Length == 0 ? new[] { "Shield" } : powerUps).Select(name =>
        {
            var powerUp = ScriptableObject.CreateInstance<PowerUp>();
            powerUp.powerUpName = name;
            powerUp.powerUpIcon = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one / 2);
            return powerUp;
        }).ToArray();
        // The builder is registered before LoadScene, and the single Step lets the load run it.
        Engine.SceneBuilders["Play"] = () => BuildLevel(list);
        SceneManager.LoadScene("Play");
        Engine.Step();
    }

    static void BuildLevel(PowerUpList powerUpList)
    {
        scene = new SceneBuilder();
        // The "MainCamera" tag is what Camera.main finds.
        var camera = Make("Main Camera", tag: "MainCamera");
        Add<AudioListener>(camera);
        // An offset of 4 is why the tests expect the camera's x to be the car's x plus 4.
        Add<CameraFollow>(camera, new { offset = 4f, minoffset = -5f, maxoffset = 5f });
        Add<CameraShake>(camera, new { mainCamera = Add<Camera>(camera) });
        var lane = Make("Lane", tag: "Lane");
        // Four lane points are made as children, at y = -3, -1, 1 and 3.
        Add<Lane>(lane, new { laneposition = Lanes.Select((y, i) => Make("Lane" + i, lane, y: y).transform).ToArray() });
        Make("StartLine", tag: "StartLine");
        var finish = Make("FinishLine", x: Finish);
        var line = Add<BoxCollider2D>(finish);
        // A trigger 1 wide and 10 tall at x = 300 spans every lane from -3 to 3.
        line.size = new Vector2(1f, 10f);
        line.isTrigger = true;
        Add<AudioSourceTag>(finish);
        Add<AudioSource>(finish);
        Add<FinishLine>(finish);
        Add<RubberBanding>(Make("RubberBanding"));
        var parallax = Add<FreeParallax>(Make("Parallax"));
        // Parallax starts disabled; the race test expects it enabled once the countdown is over.
        parallax.enabled = false;

        GameObject hud = Make("Canvas"), dashboard = Make("TopDashboard", hud, tag: "Dashboard"), controls = Make("GameplayUI", hud);
        Add<Hud>(dashboard, new
        {
            t_Speed = Txt("Speed", dashboard), t_Progresss = Txt("Progress", dashboard), t_pos = Txt("Position", dashboard, "PosUI"),
            i_LeftSpeed = Img("LeftGauge", dashboard), i_RightSpeed = Img("RightGauge", dashboard),
        });
        Img("HealthBar", dashboard, "HealthBar");
        var powerUpIcon = Img("PowerUpSprite", dashboard, "Power Up Sprite");
        // The tags are set after creation, because Press itself sets none.
        Press<CarInputUp>("UpButton", controls).tag = "UpButton";
        Press<CarInputDown>("DownButton", controls).tag = "DownButton";
        Press<ActionButton>("ActionButton", controls);
        Add<Animator>(Img("DmgVFX", hud, "DmgVFX").gameObject);
        Add<Speedometer>(hud, new { carspeedText = Txt("Speedometer", hud) });
        // The needle sweeps from 120° at speed 0 to -120° at 200, which gives the formula in the
        // HUD test.
        Add<AnalogSpeedometer>(hud, new { Needle = Make("Needle", hud).transform, maxSpeed = 200f, minSpeedNeedleAngle = 120f, maxSpeedNeedleAngle = -120f });
        var progress = Add<Slider>(Make("ProgressBar", hud)).gameObject;
        // Three extra sliders, one for each AI spawner.
        for (int i = 0; i < 3; i++) Add<Slider>(Make("AiProgress" + i, hud));
        Img("ProgressFill", progress);
        Add<ProgressBar>(progress);

        var gameOver = Make("GameOverPanel", active: false);
        var gameOverScript = Add<GameOver>(gameOver, new { gameoverPanel = gameOver });
        Press<Button>("RestartButton", gameOver, gameOverScript.RestartGame);
        Press<Button>("HomeButton", gameOver, gameOverScript.LoadMenu);
        var menu = Make("PauseMenu");
        var pause = Add<PauseMenu>(menu, new
        {
            resumeBtn = Press<Button>("ResumeButton", menu), menuBtn = Press<Button>("MenuButton", menu), replayBtn = Press<Button>("ReplayButton", menu),
            Tick1 = Make("Tick1", menu, false), Tick2 = Make("Tick2", menu, false), Tick3 = Make("Tick3", menu, false),
            Txt_Obj1 = Txt("Objective1", menu), Txt_Obj2 = Txt("Objective2", menu), Txt_Obj3 = Txt("Objective3", menu),
        });
        // A lambda is used so that New_LevelManager.Instance is read at click time, not while the
        // scene is being built.
        Press<Button>("PauseButton", hud, () => New_LevelManager.Instance.Event_Pause());
        Press<Button>("SoundButton", menu, pause.SoundManagement);

        var manager = Make("GameManager", tag: "GameManager");
        Add<AudioSourceTag>(manager, new { AudioType = AudioTypeEnums.Music });
        Add<AudioSource>(manager);
        Add<RankManager>(manager);
        Add<Countdown>(manager, new
        {
            countDownImage = Make("CountdownImage", hud, false), _countDownText = Txt("CountdownText", hud), gameplayUI = controls, TopDashboard = dashboard,
            timerText = Txt("Timer", dashboard), freeParallax = parallax, countDownClip = AudioClip.Create("Countdown", 3, 1, 1, false),
            backgroundAudio = AudioClip.Create("Music", 60, 1, 1, false),
        });
        // The player spawns in the second lane, Lanes[1] = -1.
        Add<GameManager>(manager, new { gameOverPanel = gameOver, playerSpawnPoint = Make("PlayerSpawn", y: Lanes[1]).transform });

        // Three AI cars of level 2 in the other lanes, a little ahead, and a power-up box.
        foreach (var (name, number) in new[] { ("Ai1", 0), ("Ai2", 2), ("Ai3", 3) })
        {
            // Each spawner sits at x = 2, just ahead of the player's start at 0.
            var spawner = Make("Spawner" + name, x: 2f, y: Lanes[number]);
            Add<AISpawner>(spawner, new { spawnPoint = spawner.transform, AiName = name, Aicarlevel = (CarLevel)1, laneSpawnNumber = number, LaneswitchProbabilty = 100f });
        }
        // The box sits at x = 30 in the player's lane. Its powerupSprite is the HUD's power-up
        // icon.
        var box = Make("PickupBox", tag: "PowerUp", x: 30f, y: Lanes[1]);
        Add<BoxCollider2D>(box).isTrigger = true;
        Add<AudioSource>(box);
        Add<PickupBox>(box, new { powerUpList, powerupSprite = powerUpIcon.gameObject, boxSprite = Add<SpriteRenderer>(box), portalSprite = Add<SpriteRenderer>(Make("Portal", box)), ring = Make("Ring", box) });
        scene.Wake();
    }

    /// <summary>
    /// Creates an object in the current builder with a tag and a world position.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true, string tag = "Untagged", float x = 0f, float y = 0f)
    {
        var go = scene.Object(name, parent, active);
        go.tag = tag;
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// The components are added in the order given.
    /// </summary>
    static GameObject Prefab(string name, string tag, params Type[] components)
    {
        var go = scene.Prefab(name);
        go.tag = tag;
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    static T Add<T>(GameObject go, object fields = null) where T : Component => SceneBuilder.Add<T>(go, fields);
    static Image Img(string name, GameObject parent, string tag = "Untagged") => Add<Image>(Make(name, parent, tag: tag));
    static TextMeshProUGUI Txt(string name, GameObject parent, string tag = "Untagged") => Add<TextMeshProUGUI>(Make(name, parent, tag: tag));

    /// <summary>
    /// Every button gets an Animator; the click listener is only added when one is passed.
    /// </summary>
    static T Press<T>(string name, GameObject parent, UnityAction click = null) where T : Button
    {
        var button = Add<T>(Make(name, parent));
        Add<Animator>(button.gameObject);
        if (click != null) button.onClick.AddListener(click);
        return button;
    }
}
