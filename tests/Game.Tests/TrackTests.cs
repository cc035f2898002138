/*
 * Checks what a race level puts on the road, covering track and road generation, level generation,
 * scenery movers and traffic cars. It also covers obstacles and pickups acting on the player's car
 * and AI cars, warning triggers and lane choice by raycast. Tests start from RaceLevel's Build or
 * StartRace, add objects with Obj at a given position and tag, and call scene.Wake so the new
 * components start. Physics contacts are not simulated: Hit and Engine.Send deliver the trigger or
 * collision message directly, with the other side's BoxCollider2D. Piece makes sprite prefabs
 * whose width in world units equals the width asked for.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

// The things on the road of a race level: track pieces, scenery, traffic, obstacles, pickups and warnings.
public class TrackTests : RaceLevel
{
    /// <summary>
    /// xUnit makes a new test class instance per test, so each test gets its own builder.
    /// </summary>
    readonly SceneBuilder scene = new SceneBuilder();

    /// <summary>
    /// Untagged is the default tag; passing another tag such as NPC or RoadBlock is how the scripts
    /// under test recognise what they hit.
    /// </summary>
    GameObject Obj(string name, float x = 0f, float y = 0f, GameObject parent = null, bool active = true, string tag = "Untagged")
    {
        var go = scene.Object(name, parent, active);
        go.tag = tag;
        go.transform.position = new Vector3(x, y);
        return go;
    }

    static T Add<T>(GameObject go, object fields = null) where T : Component => SceneBuilder.Add<T>(go, fields);

    /// <summary>
    /// The other side must carry a BoxCollider2D, since its collider is what the message receives.
    /// </summary>
    static void Hit(GameObject target, Component by, string message = "OnTriggerEnter2D") => Engine.Send(target, message, by.GetComponent<BoxCollider2D>());

    static float[] Xs(Component[] parts) => parts.Select(p => p.transform.position.x).ToArray();

    GameObject Piece(string name, float width)
    {
        var piece = scene.Prefab(name);
        // The texture is width × 100 pixels and Sprite.Create defaults to 100 pixels per unit, so
        // the sprite spans exactly width units, pivoted at its centre.
        Add<SpriteRenderer>(piece).sprite = Sprite.Create(new Texture2D((int)(width * 100), 100), new Rect(0, 0, width * 100, 100), Vector2.one / 2);
        return piece;
    }

    // A traffic car prefab, asleep until the NPCEnabler on its child sees a car come near.
    GameObject Traffic<T>(string name) where T : NPCCar
    {
        var car = scene.Prefab(name);
        car.tag = "NPC";
        Add<SpriteRenderer>(car);
        Add<BoxCollider2D>(car);
        // The smoke child starts inactive with an Animator. The collision check later looks for a
        // Loop trigger on it.
        var smoke = Obj("Smoke", parent: car, active: false);
        Add<Animator>(smoke);
        Add<T>(car, new { frontWheel = Obj("FrontWheel", parent: car), backWheel = Obj("BackWheel", parent: car), smoke, carUpSpeed = 3f, currentcarSpeed = 1f }).enabled = false;
        Add<NPCEnabler>(Obj("Enabler", parent: car));
        return car;
    }

    [Fact]
    public void GeneratorsLayTheTrackInOrderAlongXAndTheSceneryRunsWithTheRace()
    {
        StartRace();
        string[] paths = { "Start", "Road", "Road 2", "Last" };
        // Registered by path, since TrackGenerator takes prefab paths rather than prefabs.
        foreach (var path in paths) Engine.Assets["Track/" + path] = Piece(path, 10f);
        // Three straight pieces between the start and finish pieces make five pieces, at y -2.
        var track = Add<TrackGenerator>(Obj("Track"), new { trackLength = 3, trackYOffset = -2f, startLinePrefabPath = "Track/Start", straightTrackPrefab1Path = "Track/Road", straightTrackPrefab2Path = "Track/Road 2", finishLinePrefabPath = "Track/Last" });
        // The bridge run is 100 units long; bridge pieces are 6 and 14 wide, the others 10.
        Add<BridgeTrackGenerator>(Obj("Bridge"), new { trackLength = 100f, startingTrackPrefab = Piece("BridgeStart", 10f), straightTrackPrefab = Piece("Straight", 10f), smallBridgePrefab = Piece("SmallBridge", 6f), bigBridgePrefab = Piece("BigBridge", 14f), endingTrackPrefab = Piece("BridgeEnd", 10f) });
        var road = Add<RoadGenerator>(Obj("Road"), new { desertRoad1 = Piece("Desert", 5f), desertRoad2 = Piece("Desert 2", 5f), totalRoadSegments = 3, roadLength = 5f });
        // Obstacles are to be placed between the top and bottom lanes that Build created.
        Add<ObstacleSpawner>(Obj("Obstacles"), new { obstaclePrefab = Piece("Cone", 1f), numberOfObstacles = 3, topLane = GameObject.Find("Lane3").transform, bottomLane = GameObject.Find("Lane0").transform });
        var sun = Add<SunController>(Obj("Sun"), new { speed = 0.25f, targetX = 10f });
        Add<BackgroundSwitcher>(Obj("Backgrounds"), new { dayBackground = Obj("Day"), nightBackground = Obj("Night") });
        var sky = Add<RawImage>(Obj("Sky"));
        Add<ImageScroll>(sky.gameObject, new { image = sky, x = 0.5f });
        var plane = Add<MoveObject>(Obj("Plane"), new { point1 = Obj("From").transform, point2 = Obj("To", 10f).transform, speed = 1f });
        var traffic = Add<Animator>(Obj("TrafficLoop"));
        Add<TrafficController>(traffic.gameObject, new { delay = 1f });
        var replay = Add<TrafficAttackController>(Obj("TrafficAttack"), new { animator = Add<Animator>(Obj("Attackers")), animationClipName = "Attack" });
        // Static obstacles may spawn from 10 to 1000 with gaps of 200–201, and two lanes at a
        // time.
        var generator = Add<LevelGenerator>(Obj("LevelGenerator"), new { Bot1 = new AiProfile { LaneswitchProbabilty = 40f }, b_SaveBotProfile = true, b_HealthPicups = true, ambulanceCount = 2,
            StaticObstacles = new[] { Piece("Rock", 1f) }, TwoLaneSpawnCount = 2, StaticObs = new RangeGenerator { MinSpawnRange = 10, MaxSpawnRange = 1000, MinGap = 200, MaxGap = 201 } });
        var display = Add<LevelGeneratorDisplay>(generator.gameObject);
        scene.Wake();
        // One frame so Start runs and the generators lay their pieces.
        Engine.Step();

        var pieces = track.transform.Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Start(Clone)", "Road(Clone)", "Road 2(Clone)", "Road(Clone)", "Last(Clone)" }, pieces.Select(p => p.name));
        // Ten-unit pieces placed end to end: 0, 10, 20, 30, 40.
        Assert.Equal(new[] { 0f, 10f, 20f, 30f, 40f }, Xs(pieces));
        Assert.All(pieces, p => Assert.Equal(-2f, p.position.y));
        var bridge = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name.Contains("Bridge") || r.name.StartsWith("Straight")).ToArray();
        Assert.Equal("BridgeStart(Clone)", bridge[0].name);
        Assert.Equal("BridgeEnd(Clone)", bridge[^1].name);
        // Bridge pieces come back in ascending x.
        Assert.Equal(Xs(bridge).OrderBy(x => x), Xs(bridge));
        Assert.Equal(90f, bridge[^1].transform.position.x, 3); // the end piece closes the 100 units
        road.GenerateRoad();
        // Three 5-unit segments at 0, 5 and 10; generating is explicit here, and ClearRoad must
        // remove every child.
        Assert.Equal(new[] { 0f, 5f, 10f }, Xs(road.GetComponentsInChildren<SpriteRenderer>()));
        road.ClearRoad();
        Assert.Equal(0, road.transform.childCount);

        GameObject.Find("SpawnerAi3").SetActive(false);
        generator.GenerateLevelPrefab(); // two AI spawners, health pickups without obstacles
        // Bot1's lane-switch probability reaches the first AI spawner and, with b_SaveBotProfile,
        // is also kept in the display's returnable.Ai1.
        Assert.Equal(40f, Object.FindObjectsOfType<AISpawner>()[0].LaneswitchProbabilty);
        Assert.Equal(40f, display.returnable.Ai1.LaneswitchProbabilty);
        generator.b_Obstacle = generator.b_StaticObstacle = true;
        generator.GenerateLevelPrefab();
        // Static obstacles now also appear as Rock clones.
        var rocks = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Rock(Clone)").ToArray();
        Assert.Equal(new[] { 210f, 210f }, Xs(rocks)); // the second pair would be past the finish line
        // Each rock must sit on one of Build's lane heights.
        Assert.All(rocks, r => Assert.Contains(r.transform.position.y, Lanes));
        generator.DeleteGeneratedObjects();
        Assert.Null(GameObject.Find("GeneratedLevelObject"));

        // 1.2 s of play for everything that moves or spawns over time.
        Engine.Run(1.2f);
        var cones = Object.FindObjectsOfType<SpriteRenderer>().Where(r => r.name == "Cone(Clone)").ToArray();
        // By then two cones exist, at x 0 and 5, each in the top or bottom lane.
        Assert.Equal(new[] { 0f, 5f }, Xs(cones));
        Assert.All(cones, c => Assert.Contains(c.transform.position.y, new[] { Lanes[0], Lanes[3] }));
        // The sun moves at 0.25 per second: 1.2 × 0.25 = 0.3.
        Assert.Equal(1.2f * 0.25f, sun.transform.position.x, 2);
        Assert.True(GameObject.Find("Day") && !GameObject.Find("Night"));
        // The sky texture scrolls 0.5 per second: 1.2 × 0.5 = 0.6.
        Assert.Equal(0.6f, sky.uvRect.x, 1);
        Assert.Equal(8f, plane.transform.position.x, 3); // at the second point after 1 s, then on its way back
        Assert.Equal(7f, traffic.GetFloat("LoopTiming"));
        Assert.Equal(new[] { "Attack" }, replay.animator.playedStates);
    }

    [Fact]
    public void ATrafficCarWokenNearACarChangesLaneAtARoadBlockStopsWhenHitAndIsRemovedBehindThePlayer()
    {
        Build();
        // A fixed seed so random choices in the traffic code come out the same on every run.
        Random.InitState(9);
        var spawner = Obj("TrafficSpawner", 10f, Lanes[0]);
        Add<AiSpawner>(spawner, new { NPCCar = Traffic<NPCCar>("Taxi"), spawnPoint = spawner.transform });
        var dozer = Object.Instantiate(Traffic<Bulldozer>("Bulldozer"), new Vector3(60f, Lanes[0]), Quaternion.identity).transform;
        scene.Wake();
        Engine.Run(1f);
        var taxi = GameObject.Find("Taxi(Clone)").transform;
        // The taxi appears at the spawner's x 10 and, still asleep, has not moved after a second.
        Assert.Equal(10f, taxi.position.x);

        // Each car wakes once its Enabler child is touched by the player's car.
        foreach (var npc in new[] { taxi, dozer }) Hit(npc.Find("Enabler").gameObject, Car);
        Engine.Run(1f);
        // Awake, both move at currentcarSpeed 1: one unit in one second, staying in lane 0.
        Assert.Equal(11f, taxi.position.x, 1);
        Assert.Equal(61f, dozer.position.x, 1);
        Assert.Equal(Lanes[0], taxi.position.y, 2);

        // A road block 5 units ahead in the taxi's lane; waking again starts the new collider.
        var block = Obj("RoadBlock", 15f, Lanes[0], tag: "RoadBlock");
        Add<BoxCollider2D>(block);
        scene.Wake();
        Engine.Run(3f);
        // Within 3 s the taxi has moved up more than a unit out of lane 0.
        Assert.True(taxi.position.y > Lanes[0] + 1f);

        // A collision with the player's car stops the taxi and fires the smoke's Loop trigger.
        Engine.Send(taxi.gameObject, "OnCollisionEnter2D", new Collision2D(Car.GetComponent<BoxCollider2D>(), taxi.GetComponent<BoxCollider2D>()));
        float x = taxi.position.x;
        Engine.Run(1f);
        Assert.Equal(x, taxi.position.x);
        Assert.Equal(new[] { "Loop" }, taxi.Find("Smoke").GetComponent<Animator>().triggers);
        Engine.Run(10f);
        // After 10 more seconds the player's car is over 20 units past the stopped taxi, which has
        // been destroyed; Unity's == null is true for destroyed objects.
        Assert.True(taxi == null && Car.transform.position.x > x + 20f);
    }

    [Fact]
    public void ObstaclesSlowDamageOrPushTheCarsAsTheirScriptsSayAndHealthPickupsHeal()
    {
        var car = StartRace();
        var ai = Ai("Ai1");
        // Healing by a health pickup is 5 for the player's car.
        SceneBuilder.Set(car, new { healthBoost = 5f });
        GameObject Obstacle<T>(string name, object fields = null, float dx = 0f) where T : MonoBehaviour
        {
            // Obstacles are placed where the car is, so the messages reach them in place.
            var go = Obj(name, car.transform.position.x + dx, car.transform.position.y);
            Add<BoxCollider2D>(go);
            Add<SpriteRenderer>(go);
            Add<Animator>(go);
            Add<AudioSource>(go);
            Add<T>(go, fields);
            return go;
        }
        var bump = Obstacle<SpeedBump>("SpeedBump");
        var spike = Obstacle<SpikeDrop>("Spikes", new { spikeIdleDuration = 3f });
        var mummy = Obstacle<DesertMummy>("Mummy", new { moveSpeed = 1f });
        var back = Obstacle<BackTriggerScript>("BackTrigger");
        var alien = Obstacle<Level2Animations>("Alien");
        // The rhino stands one unit behind the car.
        var rhino = Obstacle<RhinoObstacle>("Rhino", dx: -1f);
        var wall = Obstacle<StaticObstacle>("Wall");
        var ambulance = Obstacle<HealthPickup>("Ambulance");
        // Disabled until its Enabler wakes it.
        ambulance.GetComponent<HealthPickup>().enabled = false;
        Add<NPCEnabler>(Obj("Enabler", parent: ambulance));
        var medkit = Obstacle<CarHealth>("Medkit");
        scene.Wake();
        // A short run so every obstacle script has started.
        Engine.Run(0.2f);

        // Sets the car's speed, sends the hit, and returns the speed the obstacle left.
        float HitAt(GameObject obstacle, float speed)
        {
            car.CurrentCarSpeed = speed;
            Hit(obstacle, car);
            return car.CurrentCarSpeed;
        }
        // From 8, a speed bump leaves 5, spikes 2, and the mummy stops both the car and itself.
        Assert.Equal(5f, HitAt(bump, 8f));
        Assert.Equal(2f, HitAt(spike, 8f));
        Assert.Equal(0f, HitAt(mummy, 8f));
        Assert.Equal(0f, mummy.GetComponent<DesertMummy>().moveSpeed);
        // The back trigger stops the car and takes 8 health.
        Assert.Equal(0f, HitAt(back, 8f));
        Assert.Equal(Stats[1].maxHealth - 8, car.currentCarHealth);
        Assert.Equal(5f, HitAt(alien, 8f));
        // The alien slows the car to 5 and puts the game into slow motion at a time scale of 0.1.
        Assert.Equal(0.1f, Time.timeScale);
        // Mirroring the rhino through the car: with the rhino at carX - 1, the push target is carX
        // + 1.
        float carX = car.transform.position.x, pushed = 2 * carX - rhino.transform.position.x;
        Hit(rhino, car);
        Assert.Equal(carX, car.transform.position.x); // pushed over a second, not in one frame

        // The AI car gets the same slow-down, stop and damage from the alien and back trigger.
        ai.currentcarSpeed = 8f;
        Hit(alien, ai);
        Assert.Equal(5f, ai.currentcarSpeed);
        Hit(back, ai);
        Assert.Equal(0f, ai.currentcarSpeed);
        Assert.Equal(Stats[1].maxHealth - 8, ai.currentHealth);
        Engine.Send(wall, "OnCollisionEnter2D", new Collision2D(ai.GetComponent<BoxCollider2D>(), wall.GetComponent<BoxCollider2D>()));
        // Hitting the wall makes the AI car blink.
        Assert.True(ai.blinking);
        Hit(medkit, ai);
        Assert.Equal(Stats[1].maxHealth, ai.currentHealth); // healthBoost 20, capped at the maximum

        Hit(ambulance, car); // asleep: has not found the cars yet
        Assert.Equal(Stats[1].maxHealth - 8, car.currentCarHealth);
        Hit(ambulance.transform.Find("Enabler").gameObject, car);
        Engine.Run(1f);
        Assert.Equal(1f, Time.timeScale); // the alien's slow motion is over
        Assert.InRange(car.transform.position.x, carX + 0.2f, pushed - 0.2f); // halfway through the push
        Hit(ambulance, car);
        // max - 8 + 5 healthBoost = max - 3, and the ambulance's sprite is hidden once used.
        Assert.Equal(Stats[1].maxHealth - 3, car.currentCarHealth);
        Assert.False(ambulance.GetComponent<SpriteRenderer>().enabled);
        Engine.Run(5f);
        // After 5 s the spikes, alien, ambulance and medkit have destroyed themselves.
        Assert.True(spike == null && alien == null && ambulance == null && medkit == null);
    }

    [Fact]
    public void WarningsAndTriggersShowTheirObjectsForAWhileAndAnAlertPausesWithItsHint()
    {
        Build();
        // Half a second so the built race is running before the triggers are added.
        Engine.Run(0.5f);
        var ai = Ai("Ai1");
        var popup = Obj("Popup", active: false);
        var warning = Add<EnableWarning>(Obj("WarningTrigger"), new { popup });
        var spawnItem = Obj("Scorpion", active: false);
        var spawn = Add<LevelAnimationSpawn>(Obj("AnimationTrigger"), new { spawnItem });
        var audio = Add<AudioSource>(spawn.gameObject);
        // A short clip so the spawn trigger has something to play.
        audio.clip = AudioClip.Create("Roar", 3, 1, 1, false);
        var group = Obj("Zebras");
        Obj("Zebra1", parent: group, active: false);
        Obj("Zebra2", parent: group, active: false);
        // The group's children start inactive; a hit is to show all of them and move the group
        // along x at 2.
        Add<ChildHandler>(group, new { AllChild = true, TrueOrFalse = true, moveSpeed = 2f });
        var enabler = Add<EnableGameObject>(Obj("Gate"));
        Obj("Barrier", parent: enabler.gameObject, active: false);
        // Merge lanes at y -1, -3, 1 and 3.
        var merge = Add<TwoLaneEnter>(Obj("Merge"), new { Lane1 = Obj("L1", y: -1f), Lane2 = Obj("L2", y: -3f), Lane3 = Obj("L3", y: 1f), Lane4 = Obj("L4", y: 3f), carUpSpeed = 3 });
        Add<ToggleTest>(Obj("Toggle"), new { epicReward = Obj("EpicReward") });
        var hide = Add<DisableGameObject>(Obj("Hider"), new { objectToDisable = Obj("Banner") });
        Add<Button>(Obj("CloseBanner")).onClick.AddListener(hide.DisableObject);
        var alert = Obj("AlertTrigger");
        Add<ObstacleSpawning>(alert, new { spawnItem = Obj("Bulldozer", active: false), spawnPoint = alert.transform });
        Add<AlertInfo>(alert, new { infoPanel = Obj("InfoPanel", active: false), infoText = Add<TextMeshProUGUI>(Obj("InfoText")) });
        scene.Wake();
        Engine.Step();

        Hit(warning.gameObject, Car);
        Hit(spawn.gameObject, Car);
        Hit(group, ai);
        Hit(enabler.gameObject, ai);
        Hit(merge.gameObject, Car);
        // ToggleTest reacts to the T key, pressed for one frame.
        Input.PressKey(KeyCode.T);
        Engine.Step();
        Input.ReleaseKey(KeyCode.T);
        Assert.True(popup.activeSelf && spawnItem.activeSelf && audio.isPlaying);
        Assert.True(group.transform.Cast<Transform>().All(t => t.gameObject.activeSelf) && group.transform.position.x > 0f);
        Assert.NotNull(GameObject.Find("Barrier"));
        Assert.Null(GameObject.Find("EpicReward"));
        // At 2.1 s the spawned item has gone but the popup is still up; by 3.1 s the popup has
        // gone too.
        Engine.Run(2.1f);
        Assert.True(popup.activeSelf);
        Assert.False(spawnItem.activeSelf);
        Engine.Run(1f);
        Assert.False(popup.activeSelf);
        // The merge moved the first two lanes up to 1 and 3, where the third and fourth lanes
        // were.
        Assert.Equal(1f, GameObject.Find("L1").transform.position.y, 2);
        Assert.Equal(3f, GameObject.Find("L2").transform.position.y, 2);
        // Leaving the merge trigger clears Flag1.
        Hit(merge.gameObject, Car, "OnTriggerExit2D");
        Assert.False(merge.Flag1);

        Click("CloseBanner");
        Assert.Null(GameObject.Find("Banner"));
        // The alert shows its panel and hint and pauses the game with a time scale of 0.
        Hit(alert, Car);
        Assert.NotNull(GameObject.Find("InfoPanel"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("Avoid Crashing into the bulldozer", Text("InfoText"));
    }

    [Fact]
    public void RaycastScriptsChooseTheLaneByWhatIsAheadInEachLane()
    {
        // One thing ahead per lane: a car, a road block, nothing, and a wall.
        string[] ahead = { "NPC", "RoadBlock", null, "Wall" };
        // Origins two units apart in y; the tagged blockers stand 10 units ahead in the matching
        // lanes.
        var origins = ahead.Select((tag, i) => Obj("Origin" + i, y: 2f * i).transform).ToArray();
        for (int i = 0; i < ahead.Length; i++)
        {
            if (ahead[i] != null) Add<BoxCollider2D>(Obj(ahead[i], 10f, 2f * i, tag: ahead[i]));
        }
        var free = Add<RaycastTest>(Obj("FreeLane"), new { raycastOrigins = origins });
        var redefined = Add<RaycastTestRedefined>(Obj("FirstHit"), new { raycastOrigins = origins });
        scene.Wake();
        Engine.Step();
        Assert.Equal(2, free.LaneNumber); // NPC and road block ahead: the first lane with neither
        Assert.Equal(1, redefined.LaneNumber); // the first lane whose hit is not a car

        // Destroy takes effect at the end of the frame, so the scripts only see the lane as free
        // on the second step.
        Object.Destroy(GameObject.Find("RoadBlock"));
        Engine.Step();
        Engine.Step();
        // With the road block gone, lane 1 is the first lane without a car or road block, and
        // RaycastTestRedefined moves to lane 3.
        Assert.Equal(1, free.LaneNumber);
        Assert.Equal(3, redefined.LaneNumber);
    }
}
