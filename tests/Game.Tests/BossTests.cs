/*
 * Adds boss fights and level-ending chases to a race started by the base class. It drives them by
 * advancing engine time and by sending Unity collision and trigger messages straight to named
 * objects, with the player car's collider as the argument. The static scene field holds the
 * builder for the current test: Boss and Superman assign a new one, and Obj and With add to it, so
 * a test must create a builder before calling Obj. Components are filled by field name from
 * anonymous objects and woken only after all their fields are set. Assertions read car health and
 * speed, HUD text and bars, animator triggers, and which objects are active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The boss fights and level endings, added to a started race as their levels hold them.</summary>
public class BossTests : RaceLevel
{
    /// <summary>
    /// Shared by the helpers below; each test replaces it before building anything.
    /// </summary>
    static SceneBuilder scene;
    /// <summary>
    /// One sample, one channel, frequency 1: just enough of a clip to fill the bulletSounds array.
    /// </summary>
    static readonly AudioClip Clip = AudioClip.Create("Sfx", 1, 1, 1, false);

    /// <summary>
    /// Creates the object in the current builder at world position (x, y).
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0f, float y = 0f)
    {
        var go = scene.Object(name, parent, active);
        go.transform.position = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Adds components by type, for parts that must be present but need no fields set.
    /// </summary>
    static GameObject With(GameObject go, params Type[] types)
    {
        foreach (var type in types) go.AddComponent(type);
        return go;
    }

    static T Add<T>(GameObject go, object fields = null) where T : Component => SceneBuilder.Add<T>(go, fields);
    /// <summary>
    /// Calls the named object's handler as if the player's car had touched it; GameObject.Find sees
    /// only active objects, so the target must be active.
    /// </summary>
    static void Hit(string name, string message = "OnTriggerEnter2D") => Engine.Send(GameObject.Find(name), message, Car.GetComponent<BoxCollider2D>());
    /// <summary>
    /// Inactive objects count as not shown, since GameObject.Find skips them.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>A boss 10.5 ahead of the player in lane 2, its health bar on the HUD, and the trigger that starts its attack.</summary>
    static T Boss<T>(Func<GameObject, object> fields) where T : BossAIBase
    {
        scene = new SceneBuilder();
        // 10.5 units ahead of where the car stands when the boss is built.
        float x = Car.transform.position.x + 10.5f;
        var boss = With(Obj("Boss", x: x, y: Lanes[2]), typeof(SpriteRenderer), typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D));
        var gun = Obj("Gun", boss, x: x, y: Lanes[2]);
        // The health bar sits on the HUD canvas and starts inactive; the tests expect it only
        // after the attack starts.
        var bar = Obj("BossBar", GameObject.Find("Canvas"), false);
        var ai = Add<T>(boss, new
        {
            maxmoveSpeed = 18f, carUpSpeed = 3f, frontWheel = Obj("BossFront", boss), backWheel = Obj("BossBack", boss), Lane = Object.FindObjectOfType<Lane>().laneposition,
            raycastOrigin = gun.transform, maxDistance = 5f, deathExplosion = Obj("Explosion", boss, false), gunPivot = gun.transform, BossBarParent = bar,
            BarSlider = Add<Image>(Obj("BossBarFill", bar)), bulletSounds = new[] { Clip }, WeaponParent = gun,
            Sp_Dead = Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.one / 2), SpriteRenderer = boss.GetComponent<SpriteRenderer>(),
            T_FinishLine = GameObject.Find("FinishLine").transform, MovementFactor = 0.2f, finishLineDelay = 1f, accelerationRate = 8f, accelerationTime = 3f,
            AttackMode_1 = true, MaxAttackTimerDelay = 1f, AttackMode_2 = true, MaxLaneChangeDelay = 1.5f, Trg_BossAttack = "Attack",
        });
        // The per-boss fields are applied second and may refer to children of the boss object,
        // such as Gun, which is why the callback receives the boss.
        SceneBuilder.Set(ai, fields(boss));
        // The trigger reacts to colliders tagged Player; tests fire it with Hit.
        var trigger = Obj("BossTrigger");
        Add<BoxCollider2D>(trigger).isTrigger = true;
        Add<BossAttackTrigger>(trigger, new { TriggerTag = "Player" });
        scene.Wake();
        return ai;
    }

    /// <summary>The player's rocket power-up hits the boss.</summary>
    static void Rocket(BossAIBase boss)
    {
        // ShootRocket instantiates Rocket(Clone), whose collider is then paired with the boss's in
        // a collision message.
        Car.ShootRocket();
        Engine.Send(boss.gameObject, "OnCollisionEnter2D", new Collision2D(GameObject.Find("Rocket(Clone)").GetComponent<BoxCollider2D>(), boss.GetComponent<BoxCollider2D>()));
    }

    static void Dies(BossAIBase boss)
    {
        // One rocket takes 0.3 off the bar (the City test reads 0.7 after one), so four of them
        // more than empty it: 1 - 4 × 0.3 = -0.2, and the bar must show 0.
        for (int i = 0; i < 4; i++) Rocket(boss);
        Engine.Step();
        Assert.Equal(0f, SceneBuilder.Find<Image>("BossBarFill").fillAmount);
        // By 2.02 s later the boss must have exploded and lost its gun, its bar and its collider.
        Engine.Run(2.02f);
        Assert.True(Shown("Explosion") && !Shown("Gun") && !Shown("BossBar") && !boss.GetComponent<BoxCollider2D>().enabled);
        Assert.InRange(GameObject.Find("FinishLine").transform.position.x - Car.transform.position.x, 2f, 3f); // the finish comes to the player
    }

    [Fact]
    public void TheCityBossAttacksWhenTriggeredItsBulletsHurtThePlayerAndItDiesAtZeroHealth()
    {
        var car = StartRace();
        var boss = Boss<CityBossAI>(go => new
        {
            TailLight1 = Add<SpriteRenderer>(Obj("Light1", go)), TailLight2 = Add<SpriteRenderer>(Obj("Light2", go)), Mode_BulletAttack = true,
            g_Bullet = With(scene.Prefab("Bullet"), typeof(BoxCollider2D), typeof(Bullet)), t_BulletSpawnPoint = go.transform.Find("Gun"),
        });
        // Marks the HUD as a boss level, after which its Progress text follows the boss's lost
        // health, as the 30% and 100% checks show.
        SceneBuilder.Set(Object.FindObjectOfType<Hud>(), new { isBossLevel = true });
        // Two seconds without the trigger: neither bullets nor the bar appear.
        Engine.Run(2f);
        Assert.False(Shown("Bullet(Clone)") || Shown("BossBar"));

        Hit("BossTrigger");
        WaitFor(() => Shown("Bullet(Clone)"));
        Assert.True(Shown("BossBar"));
        float health = car.currentCarHealth;
        // A bullet hit costs the car 5 health.
        Hit("Bullet(Clone)");
        Assert.Equal(health - 5f, car.currentCarHealth);
        Engine.Send(car.gameObject, "OnCollisionEnter2D", new Collision2D(boss.GetComponent<BoxCollider2D>(), car.GetComponent<BoxCollider2D>())); // the player crashes
        // 120 steps, each moving the boss at least 3/60: carUpSpeed 3 over one step, taking a step
        // as 1/60 s.
        for (int i = 0; i < 120; i++)
        {
            float x = boss.transform.position.x;
            Engine.Step();
            Assert.True(boss.transform.position.x - x > 3f / 60f); // the boss waits, never slower than its least speed
        }
        // After the crash the boss ends in lane 1, the player's lane, to one decimal.
        Assert.Equal(Lanes[1], boss.transform.position.y, 1); // switched to the player's lane

        Rocket(boss);
        Engine.Step();
        // One rocket leaves 0.7 of the bar, and the HUD progress reads the lost 30%.
        Assert.Equal(0.7f, SceneBuilder.Find<Image>("BossBarFill").fillAmount, 3);
        Assert.Equal("30%", Text("Progress"));
        Dies(boss);
        // Progress reads 100% once the boss is dead.
        Assert.Equal("100%", Text("Progress"));
    }

    [Fact]
    public void TheDesertBossFiresRocketsThatHurtAndDropsSpikesThatSlowThePlayerThenDies()
    {
        var car = StartRace();
        SceneBuilder.Set(car, new { boomFX = new GameObject("Boom") }); // the rocket-hit effect the car prefab holds
        var boss = Boss<DesertBossAI>(go => new
        {
            Mode_RocketAttack = true, Mode_SpikeAttack = true, t_RocketSpawnPoint = go.transform.Find("Gun"), t_SpikeSpawnPoint = go.transform,
            g_Rocket = With(scene.Prefab("BossRocket"), typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(DesertBossRocket)),
            glowSpike = Add<SpikeDrop>(With(scene.Prefab("Spike"), typeof(BoxCollider2D)), new { spikeIdleDuration = 4f }).gameObject,
            backSpike = Obj("SpikeBack", go), refreshSpike = Obj("SpikeCover", go), MaxSpikeAttackTimerDelay = 4f,
        });
        // No rocket is fired before the trigger.
        Engine.Run(2f);
        Assert.False(Shown("BossRocket(Clone)"));

        Hit("BossTrigger");
        WaitFor(() => Shown("BossRocket(Clone)"));
        float health = car.currentCarHealth;
        // A boss rocket hit costs 5 health and shows the car's Boom effect.
        Hit("BossRocket(Clone)");
        Assert.Equal(health - 5f, car.currentCarHealth);
        Assert.True(Shown("Boom"));
        // A dropped spike appears, and the spike cover object is hidden.
        WaitFor(() => Shown("Spike(Clone)"));
        Assert.False(Shown("SpikeCover"));
        float speed = car.CurrentCarSpeed;
        Hit("Spike(Clone)");
        // Touching the spike quarters the car's current speed, so 20 would become 5.
        Assert.Equal(speed / 4f, car.CurrentCarSpeed);
        Dies(boss);
    }

    /// <summary>The City ending's Superman chasing the player, with his shadow (carrying the ending's script) as his child.</summary>
    static T Superman<T>(out GameObject shadow, out GameObject chase) where T : SupermanLevelEnder
    {
        // He starts 5 behind the car and 4 up; the chase object starts inactive and the shadow's
        // collider starts disabled.
        scene = new SceneBuilder();
        var superman = With(Obj("Superman", x: Car.transform.position.x - 5f, y: 4f), typeof(AudioSource), typeof(Animator), typeof(BoxCollider2D));
        chase = With(Obj("SupermanChase", active: false), typeof(Animator));
        shadow = With(Obj("Shadow", superman), typeof(SpriteRenderer));
        Add<BoxCollider2D>(shadow).enabled = false;
        // Returned as its own type so tests can read flags such as HitCar or AttackFlag.
        return Add<T>(superman, new { ChaseSupermanChase = chase, moveSpeed = 10f, followTime = 2f });
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheSupermanShadowTakesThePlayersLaneThenHisHitWrecksTheCarUnlessTheShieldIsOn(bool shield)
    {
        var car = StartRace();
        // Lane 3 is set before the ending is built, so the shadow has a lane other than the
        // default to seek.
        car.carlane = 3;
        var superman = Superman<SupermanLevelEnder>(out var shadow, out var chase);
        Add<ShadowTracer>(shadow, new
        {
            shadow, superman = superman.gameObject, supermanChase = chase, roadCrackEffect = Obj("RoadCrack", active: false), smokeEffect = Obj("Smoke", active: false),
            levelType = LevelType.HARD, Delay2 = 0.5f, boxCollider = shadow.GetComponent<BoxCollider2D>(), StopChasing = true,
        });
        scene.Wake();
        // After 6 s the shadow must be over lane 3 and the ender component disabled.
        Engine.Run(6f);
        Assert.Equal(Lanes[3], shadow.transform.position.y, 0);
        Assert.False(superman.enabled);

        // The shield decides the outcome: with it on, no health is lost and the game goes on.
        if (shield) car.ActivateShield();
        float health = car.currentCarHealth;
        // Fifty stay messages, each followed by a step, keep the car under the shadow while the
        // attack plays out.
        for (int i = 0; i < 50; i++)
        {
            Hit("Shadow", "OnTriggerStay2D");
            Engine.Step();
        }
        Engine.Run(1f);
        // Without the shield the hit takes 100 health, ends the game and shows the smoke.
        Assert.Equal(shield ? health : health - 100f, car.currentCarHealth);
        Assert.Equal(!shield, GameManager.instance.isGameOver);
        Assert.Equal(!shield, Shown("Smoke"));
        Assert.True(superman.HitCar); // the first attack's hit
    }

    [Fact]
    public void TheCityDaySupermanStopsTheCarThatStaysUnderHisShadowAndHisHitSlowsTime()
    {
        var car = StartRace();
        var superman = Superman<CityDayLevelEndAnimation>(out var shadow, out var chase);
        Add<ShadowMovement>(shadow, new { shadow, superman = superman.gameObject, supermanChase = chase, boxCollider = shadow.GetComponent<BoxCollider2D>(), StopChasing = true, shadowUpSpeed = 3f });
        scene.Wake();
        Engine.Run(6f);
        // After 6 s the shadow is over the car's lane, to one decimal.
        Assert.Equal(Lanes[car.carlane], shadow.transform.position.y, 1);

        // Two stay messages are enough to set AttackFlag.
        Hit("Shadow", "OnTriggerStay2D");
        Hit("Shadow", "OnTriggerStay2D");
        Assert.True(superman.AttackFlag);
        // About 3.1 s later the car stands still.
        Engine.Run(3.1f);
        Assert.Equal(0f, car.CurrentCarSpeed);
        float x = superman.transform.position.x;
        Engine.Step();
        Assert.Equal(x, superman.transform.position.x); // he stopped to hit
        // The chase animator records the TurnTohit trigger.
        Assert.Contains("TurnTohit", chase.GetComponent<Animator>().triggers);
        // Leaving the shadow clears AttackFlag.
        Hit("Shadow", "OnTriggerExit2D");
        Assert.False(superman.AttackFlag);

        // Superman's own hit halves the time scale, which is back to 1 after 3.7 s, with the chase
        // object shown.
        Hit("Superman");
        Assert.Equal(0.5f, Time.timeScale);
        Engine.Run(3.7f);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(chase.activeSelf);
    }

    [Fact]
    public void TheOlderSupermanLandsOnTheCarThatStaysUnderHisShadow()
    {
        var car = StartRace();
        scene = new SceneBuilder();
        // Placed 2 units ahead of the car.
        var root = With(Obj("SupermanRoot", x: car.transform.position.x + 2f), typeof(Animator), typeof(BoxCollider2D));
        var shadow = Obj("OldShadow", root, false);
        var attack = Add<SupermanAttack>(With(Obj("SupermanAttack", root), typeof(Animator)));
        var mover = Add<ChildHandler>(Obj("Mover"), new { Movable = true, moveSpeed = 5f });
        // A straight-line curve from (0, 0) to (1, 1).
        var main = Add<SupermanCollision>(root, new { SupermanChild = Obj("SupermanChild", root, false), _shadow = shadow, _delay = 0.5f, _offset = -10f, Curvval = 0.5f,
            smoothnessCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f)) });
        Add<ShadowScript>(shadow, new { _supermanMainParent = main, _childHandler = mover, supermanAttack = attack, _shadowcollider = Add<BoxCollider2D>(shadow), mainSupermanObj = root,
            _smoke = Obj("OldSmoke", active: false), _roadCrack = Obj("OldCrack", active: false), _starttime = 0.5f, _lerptime = 0.1f, _totalTime = 6f, TimeToTriggerSuperMan = 1f });
        scene.Wake();
        Engine.Step();

        Hit("SupermanRoot");
        main.AnimationOver(); // the landing clip's events
        main.AttackModeOn();
        // 1.5 s after the landing the child is shown and the shadow sits at the car's x.
        Engine.Run(1.5f);
        Assert.True(Shown("SupermanChild"));
        Assert.Equal(car.transform.position.x, shadow.transform.position.x, 0);
        float health = car.currentCarHealth;
        // Fifty-one stay messages within one frame, then a step, must cost 100 health, stop the
        // car, set SupermanHit, fire trigger A, show the smoke and halt the mover.
        for (int i = 0; i < 51; i++) Hit("OldShadow", "OnTriggerStay2D");
        Engine.Step();
        Assert.Equal(health - 100f, car.currentCarHealth);
        Assert.Equal(0f, car.CurrentCarSpeed);
        Assert.True(car.GetComponent<Animator>().GetBool("SupermanHit"));
        Assert.Contains("A", attack.GetComponent<Animator>().triggers);
        Assert.True(Shown("OldSmoke") && !mover.Movable);
        // 6.5 s later the root is gone and the game-over panel is active.
        Engine.Run(6.5f);
        Assert.False(Shown("SupermanRoot"));
        Assert.True(Shown("GameOverPanel"));
        Assert.Equal(new[] { "A", "A" }, attack.GetComponent<Animator>().triggers); // the hit and one stop
    }

    [Fact]
    public void TheNewSupermanFliesAheadLocksThePlayersLaneAndWrecksTheCarOnHisReturn()
    {
        var car = StartRace();
        scene = new SceneBuilder();
        var canvas = Add<Canvas>(Obj("AlertCanvas"));
        canvas.worldCamera = Camera.main;
        canvas.transform.localScale = Vector3.one / 108f; // a camera canvas: 1080 pixels span the view's 10 units
        // An object tagged GeneratedLevel; the flyer is later found re-parented under it.
        Obj("Generated").tag = "GeneratedLevel";
        var root = With(Obj("NewSuperman", x: car.transform.position.x), typeof(Animator), typeof(BoxCollider2D));
        var child = Obj("Flyer", root, false, car.transform.position.x, 4f);
        Add<BoxCollider2D>(child).offset = new Vector2(0f, 4f); // his body sits 4 above his pivot, as the return's lane - 4 expects
        Add<NewSupermanCollision>(root, new { canvas, flyDistance = 30f, returnDelay = 0.5f, trackDuration = 1f, increasedSpeed = 40f, SupermanChild = child,
            AlertIcon = Obj("Alert", canvas.gameObject), moveSpeed = 20f, delay = 0.5f });
        scene.Wake();
        Engine.Step();

        // Touching the root starts the flight; after 1 s the flyer's parent is Generated, then the
        // alert shows, and his return ends the game with the flyer hidden.
        Hit("NewSuperman");
        Engine.Run(1f);
        Assert.Equal("Generated", child.transform.parent.name);
        WaitFor(() => Shown("Alert"));
        WaitFor(() => car.isGameOver);
        Assert.False(Shown("Flyer"));
    }

    [Fact]
    public void TheScorpionThrowsAcidThatBurnsThePlayerForItsLevelsDuration()
    {
        var car = StartRace();
        scene = new SceneBuilder();
        // 4 units behind the car, in lane 2.
        var scorpion = With(Obj("Scorpion", x: car.transform.position.x - 4f, y: Lanes[2]), typeof(Animator), typeof(AudioSource), typeof(BoxCollider2D));
        var acid = Obj("Acid", scorpion);
        Add<BoxCollider2D>(acid).isTrigger = true;
        Add<AcidDamage>(acid);
        Add<DesertGameEndAnimation>(scorpion, new { levelType = LevelType.MEDIUM, moveSpeed = 20f, followTimer = 30f, smoothTime = 0.3f, attackCD = 0.5f, attackNumber = 0.5f,
            acidPrefab = acid, shootingPoint = Obj("Mouth", scorpion).transform });
        scene.Wake();
        Engine.Run(2f);
        // After 2 s it keeps between 2.5 behind and 1.2 ahead of the car.
        Assert.InRange(scorpion.transform.position.x - car.transform.position.x, -2.5f, 1.2f);

        Hit("Scorpion");
        WaitFor(() => Shown("Acid(Clone)"));
        float health = car.currentCarHealth;
        Hit("Acid(Clone)");
        Hit("Acid(Clone)");
        Engine.Run(10f);
        // 10 s at 1.5 a second is 15, so the second acid hit adds no damage of its own.
        Assert.Equal(health - 15f, car.currentCarHealth, 1);
        // The DPS label shows while the burn lasts.
        Assert.True(Shown("DPS"));
        Engine.Run(20f);
        Assert.Equal(health - 27f * 1.5f, car.currentCarHealth, 2); // the MEDIUM level's 27 s at 1.5 a second, once
        // The DPS label is hidden once the burn ends.
        Assert.False(Shown("DPS"));
        Assert.Equal(3, Object.FindObjectsOfType<AcidDamage>().Length - 1); // three throws besides the scorpion's own acid
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheUfoBeamSlowsAPlayerWhoKeepsHisLane(bool changeLane)
    {
        var car = StartRace();
        scene = new SceneBuilder();
        // 5 units ahead and 4 up, following for 3 s.
        Add<SpaceGameEndAnimation>(With(Obj("Ufo", x: car.transform.position.x + 5f, y: 4f), typeof(Animator)), new { followTime = 3f, horizontalOffset = 1f });
        scene.Wake();
        Engine.Run(2.5f);
        // One step with the up arrow held moves the car to another lane.
        if (changeLane)
        {
            Input.PressKey(KeyCode.UpArrow);
            Engine.Step();
            Input.ReleaseKey(KeyCode.UpArrow);
        }
        Engine.Run(3f);
        if (changeLane)
        {
            // A lane change keeps full speed.
            Assert.Equal(car.MaxSpeed, car.CurrentCarSpeed);
            return;
        }
        Assert.Equal(Lanes[1], GameObject.Find("Ufo").transform.position.y, 0); // the beam is over the car
        // Staying in the lane leaves at most half of MaxSpeed.
        Assert.InRange(car.CurrentCarSpeed, 0f, car.MaxSpeed / 2f);
    }
}
