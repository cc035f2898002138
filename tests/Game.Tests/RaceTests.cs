/*
 * Race tests built on RaceLevel. Each test builds the level, moves time on with Engine.Run or
 * Engine.Step, and drives the race with keys, pointer events, clicks and sent trigger or collision
 * messages. It then checks positions, health, HUD text and scene state. Send delivers
 * OnTriggerEnter2D to a named object with the given car's collider, so a contact happens on the
 * exact frame the test chooses.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class RaceTests : RaceLevel
{
    static void Send(string to, Component from) => Engine.Send(GameObject.Find(to), "OnTriggerEnter2D", from.GetComponent<BoxCollider2D>());
    /// <summary>
    /// 110: the level-1 maxHealth from Stats, shared by the player's car and the AIs.
    /// </summary>
    static float Health => Stats[1].maxHealth;

    [Fact]
    public void TheCountdownStartsTheRaceThenTheCarDrivesAndTheTimerRuns()
    {
        Build();
        // After 5 seconds the countdown is still running, so the car has not moved.
        Engine.Run(5f);
        Assert.NotNull(GameObject.Find("CountdownImage"));
        Assert.Null(GameObject.Find("GameplayUI"));
        Assert.Equal(0f, Car.transform.position.x);

        Engine.Run(5.5f);
        Assert.Null(GameObject.Find("CountdownImage"));
        Assert.NotNull(GameObject.Find("GameplayUI"));
        Assert.True(Car.transform.position.x > 5f);
        // After 10.5 seconds the timer reads two seconds of driving.
        Assert.Equal("00:02", Text("Timer"));
        Assert.True(Object.FindObjectOfType<FreeParallax>().enabled);
        Assert.True(SceneBuilder.Find<AudioSource>("GameManager").isPlaying);
        Assert.Equal(0.8f, SceneBuilder.Find<AudioSource>("FinishLine").volume);
    }

    [Fact]
    public void LaneKeysAndButtonsMoveTheCarBetweenLanes()
    {
        var car = StartRace();
        Input.PressKey(KeyCode.UpArrow);
        Engine.Step();
        Input.ReleaseKey(KeyCode.UpArrow);
        Engine.Run(2f);
        // A one-frame press moves the car up one lane, from Lanes[1] = -1 to Lanes[2] = 1, checked
        // to one decimal.
        Assert.Equal(Lanes[2], car.transform.position.y, 1);

        var down = SceneBuilder.Find<CarInputDown>("DownButton");
        // Two taps down take the car from lane 2 to lane 0.
        for (int i = 0; i < 2; i++)
        {
            down.OnPointerDown(new PointerEventData());
            down.OnPointerUp(new PointerEventData());
        }
        Engine.Run(2f);
        Assert.Equal(Lanes[0], car.transform.position.y, 1);
    }

    [Fact]
    public void AShieldThenBlinkingStopDamageUntilHealthAtZeroShowsGameOverAndRestartRunsTheLevelAgain()
    {
        var car = StartRace("Shield");
        Send("PickupBox", car);
        SceneBuilder.Find<ActionButton>("ActionButton").OnPointerDown(new PointerEventData());
        car.TakeDamage(50);
        // The shield is active, so 50 damage leaves health at 110.
        Assert.Equal(Health, car.currentCarHealth);

        Engine.Run(5.5f);
        var traffic = new GameObject("Traffic") { tag = "NPC" }.AddComponent<BoxCollider2D>();
        Engine.Send(car.gameObject, "OnCollisionEnter2D", new Collision2D(traffic, car.GetComponent<BoxCollider2D>()));
        Engine.Run(1f);
        car.TakeDamage(10); // blinking
        Assert.Equal(Health - 10, car.currentCarHealth);
        // 110 - 10 = 100, so the health bar fills to 100 / 110 ≈ 0.909.
        Assert.Equal((Health - 10) / Health, SceneBuilder.Find<Image>("HealthBar").fillAmount, 3);

        Engine.Run(2.5f);
        car.ActivateShield(); // a shield taken after the blinking keeps its collision bypass
        Engine.Step();
        Assert.True(car.isShieldOn && car.GetComponent<BoxCollider2D>().isTrigger);
        Engine.Run(5f);
        // Removes the remaining 100, which brings health to 0. After 4.5 seconds the game-over
        // panel shows, the car is gone and time is stopped.
        car.TakeDamage(Health - 10);
        Engine.Run(4.5f);
        Assert.NotNull(GameObject.Find("GameOverPanel"));
        Assert.Null(Car);
        Assert.Equal(0f, Time.timeScale);

        Click("RestartButton");
        Engine.Run(0.5f);
        // Restart restores a time scale of 1 and rebuilds the car.
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(GameObject.Find("GameOverPanel"));
        Assert.NotNull(Car);

        Car.TakeDamage(Health);
        Engine.Run(4.5f);
        // The home button loads the "Home" scene with time running again.
        Click("HomeButton");
        Engine.Step();
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }

    [Theory]
    [InlineData("Shield", "Shield")]
    [InlineData("Nitro Boost", "Nitro")]
    [InlineData("Rocket Weapon", "Rocket(Clone)")]
    [InlineData("Grease", "Grease(Clone)")]
    [InlineData("ElectricBall", "ElectricBall(Clone)")]
    [InlineData("Bomb", "Bomb(Clone)")]
    public void APickedPowerUpIsShownAndSpaceUsesIt(string powerUp, string used)
    {
        Build(powerUp);
        Engine.Run(0.1f);
        var icon = SceneBuilder.Find<Image>("PowerUpSprite");
        Send("PickupBox", Car);
        Assert.True(Car.hasPowerUp);
        Assert.Equal(Object.FindObjectOfType<PickupBox>().powerUp.powerUpIcon, icon.sprite);

        Input.PressKey(KeyCode.Space);
        Engine.Step();
        Input.ReleaseKey(KeyCode.Space);
        // The "(Clone)" names are spawned prefabs, while Shield and Nitro are the car's own child
        // objects switched on.
        Assert.NotNull(GameObject.Find(used));
        Assert.False(icon.enabled);
        // One use counts once.
        Assert.Equal(1, Car.powerupCounter);
    }

    [Fact]
    public void AnAiCarSpawnsWithItsLevelStatsShowsItsPowerUpAndDodgesARoadBlock()
    {
        Build();
        Engine.Run(0.5f);
        var ai = Ai("Ai1");
        Assert.Equal(Stats[1].topSpeed, ai.GetComponent<CarStats>().topSpeed);
        Assert.Equal(Health, ai.currentHealth);
        Assert.True(ai.transform.position.x > 2f && ai.maxSpeed < Stats[1].topSpeed); // driving, held back near the standing player

        var icon = ai.GetComponentInChildren<AiCarCanvas>().img_Powerup;
        Send("PickupBox", ai);
        Engine.Step();
        Assert.True(icon.enabled);
        ai.TakeDamage(10); // a hurt AI raises its shield
        Engine.Run(0.1f);
        Assert.False(icon.enabled);
        Assert.True(ai.isInvulnerable);

        var block = new GameObject("RoadBlock") { tag = "RoadBlock" }.AddComponent<BoxCollider2D>().transform;
        block.position = ai.transform.position + new Vector3(10f, 0f);
        WaitFor(() => ai.randomNumber != 0);
        Engine.Run(1f);
        // The AI has left lane 0 (y = -3) by more than half a unit, before it reaches the block.
        Assert.True(ai.transform.position.y > Lanes[0] + 0.5f);
        Assert.True(ai.transform.position.x < block.position.x);
    }

    [Fact]
    public void BombsAndShocksHurtAiCarsOnTheirHealthBarAndAHealthBoostHealsThem()
    {
        Build();
        Engine.Run(0.5f);
        var ai = Ai("Ai1");
        var bar = ai.transform.Find("Canvas/AiHealthBar").GetComponent<Image>();
        Car.DropBomb();
        Car.DropElectricBall();
        Engine.Step();
        Send("Bomb(Clone)", ai);
        Send("ElectricBall(Clone)", ai);
        Engine.Run(1f);
        Send("ElectricBall(Clone)", Ai("Ai2")); // a second car runs into the ball later
        Engine.Run(6.5f);
        Assert.False(Ai("Ai2").transform.Find("FX/Shock").gameObject.activeSelf);
        // 110 - 8 - 15 - 36.1 = 50.9, with the bomb's 8 and three shocks of 5 each.
        Assert.Equal(Health - 8 - 3 * 5 - 0.1f * 361, ai.currentHealth, 2); // and a tenth each frame of the shock
        Assert.Equal(ai.currentHealth / Health, bar.fillAmount, 3);

        ai.HealthBoost();
        Engine.Step();
        // The boost adds healthBoost = 20, so 50.9 + 20 = 70.9 and the fill is 70.9 / 110.
        Assert.Equal((Health - 3 - 36.1f) / Health, bar.fillAmount, 3);
    }

    [Fact]
    public void AnAiCarHoldingAPowerUpUsesItOnTrafficAhead()
    {
        Build();
        Engine.Run(0.5f);
        var ai = Ai("Ai1");
        Send("PickupBox", ai);
        // The traffic sits 5 units ahead in the AI's lane.
        new GameObject("Traffic") { tag = "NPC" }.AddComponent<BoxCollider2D>().transform.position = ai.transform.position + new Vector3(5f, 0f);
        Engine.Step();
        Assert.True(ai.isInvulnerable && ai.transform.Find("FX/Shield").gameObject.activeSelf);
    }

    [Fact]
    public void ALegacyNitroPickupBoostsTheAiCarThatTakesIt()
    {
        Build();
        Engine.Run(0.5f);
        var pickup = new GameObject("PowerPickup").AddComponent<PowerPickup>();
        pickup.powerUps = new[] { ScriptableObject.CreateInstance<PowerUp>() };
        pickup.powerUps[0].powerUpName = "Nitro Boost";
        Send("PowerPickup", Ai("Ai1"));
        Assert.True(Ai("Ai1").transform.Find("FX/Nitro").gameObject.activeSelf);
    }

    [Fact]
    public void TheHudShowsSpeedProgressAndPosition()
    {
        var car = StartRace();
        Engine.Run(2f);
        // The speedometer shows speed × 7.2, rounded, followed by "km/h".
        Assert.Equal((car.CurrentCarSpeed * 7.2f).ToString("0") + "km/h", Text("Speedometer"));
        Assert.Equal(120f - 240f * car.CurrentCarSpeed * 9f / 200f, Object.FindObjectOfType<AnalogSpeedometer>().Needle.localEulerAngles.z, 1);
        Assert.Equal("4/4", Text("Position"));
        // The camera follows at the offset of 4 set in BuildLevel.
        Assert.Equal(car.transform.position.x + 4f, Camera.main.transform.position.x, 3);

        // Halfway to the finish puts the player ahead of every AI, hence "1/4" and progress
        // between 50% and 52%.
        car.transform.position = new Vector3(Finish / 2, car.transform.position.y);
        Engine.Run(0.2f);
        Assert.Equal("1/4", Text("Position"));
        Assert.InRange(int.Parse(Text("Progress").TrimEnd('%')), 50, 52);
        Assert.InRange(SceneBuilder.Find<Slider>("ProgressBar").value, 0.5f, 0.52f);
    }

    [Theory]
    [InlineData(false, "Win", "1")]
    [InlineData(true, "Lose", "4")]
    public void CrossingTheFinishShowsTheRaceOverWithThePlace(bool aiCarsFirst, string shown, string place)
    {
        var car = StartRace();
        var ais = Object.FindObjectsOfType<AICar>();
        if (aiCarsFirst)
        {
            // All three AIs cross the line before the player, leaving the player fourth.
            foreach (var ai in ais) ai.transform.position = new Vector3(Finish - 1f, ai.transform.position.y);
            Engine.Step();
            foreach (var ai in ais) Send("FinishLine", ai);
        }
        car.transform.position = new Vector3(Finish - 1f, car.transform.position.y);
        Engine.Step();
        Send("FinishLine", car);
        Engine.Run(5f);
        Assert.NotNull(GameObject.Find(shown));
        Assert.Equal(place, Text("Rank"));
        Assert.Equal("00:00", Text("PlayerTime"));
        // The top dashboard is hidden once the race is over.
        Assert.Null(GameObject.Find("TopDashboard"));
    }

    [Fact]
    public void PauseStopsTimeAndResumeRestoresIt()
    {
        var car = StartRace();
        Engine.Run(1.5f);
        Assert.Null(GameObject.Find("PauseCanvas(Clone)"));
        var menu = GameObject.Find("PauseMenu");
        menu.SetActive(false);
        menu.SetActive(true);
        Click("PauseButton");
        Assert.NotNull(GameObject.Find("PauseCanvas(Clone)"));
        float x = car.transform.position.x;
        Engine.Run(3f);
        // While paused the car stays put and the timer holds at one second.
        Assert.Equal(x, car.transform.position.x);
        Assert.Equal("00:01", Text("Timer"));

        Click("ResumeButton");
        Engine.Run(1f);
        Assert.True(car.transform.position.x > x);
        // The 1.5 seconds before the pause plus 1 second after it read as "00:02".
        Assert.Equal("00:02", Text("Timer"));
        Assert.Null(GameObject.Find("PauseCanvas(Clone)"));
        Click("SoundButton");
        // The sound button toggles AudioListener.volume between 0 and 1.
        Assert.Equal(0f, AudioListener.volume);
        Click("SoundButton");
        Assert.Equal(1f, AudioListener.volume);

        Click("PauseButton");
        Click("ReplayButton");
        Engine.Step();
        // Replay restarts the countdown, which must complete before the menu button is tried.
        WaitFor(() => Object.FindObjectOfType<Countdown>().isCountDownComplete);
        Click("PauseButton");
        Click("MenuButton");
        Engine.Step();
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
    }
}
