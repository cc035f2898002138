/*
 * Covers the time-attack event: the Home screen's event banner and tutorial, a full race whose
 * finish posts the player's time, and the leaderboard built from saved times. Event adds events
 * straight to GameServer.Store.TimeAttacks. Load registers a builder under a scene name before
 * loading it, so every reload of Home or Leaderboard is built anew from the current store. Home is
 * loaded before the race and the leaderboard. The static fields of GetTimeAttackLevelData
 * (levelReward, formattedExpiryTime) are read after it has loaded. The race test adds to
 * RaceLevel's Build an addressable level prefab carrying the finish line, and a race-over view.
 */
using System;
using System.Linq;
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TimeAttackTests : RaceLevel
{
    static TimeAttack Event(int level, double seconds, bool active = true)
    {
        // Reward is 100 + level, so the level-5 event below rewards 105. Expiry counts from now in
        // UTC, so the timer text depends on how long the test has run.
        var t = new TimeAttack { Level = level, Reward = 100 + level, Active = active, Expiry = DateTime.UtcNow.AddSeconds(seconds) };
        // The store is shared with the server, so the list is changed under its lock.
        lock (GameServer.Store) GameServer.Store.TimeAttacks.Add(t);
        return t;
    }

    static void Load(string name, Action build)
    {
        // Replacing the builder on each call lets a later Load of the same name build a different
        // scene or reflect changed events.
        Engine.SceneBuilders[name] = build;
        SceneManager.LoadScene(name);
        // A short run lets the new scene's components wake, start and draw a first frame.
        Engine.Run(0.05f);
    }

    /// <summary>The Home scene's mode buttons with the event banner and the time-attack tutorial.</summary>
    static void Home()
    {
        var scene = new SceneBuilder();
        var canvas = scene.Object("ModeCanvas");
        // The banner writes the countdown into EventTimer. Its SelectCampaignMode and
        // SelectTimeAttackMode back the two mode buttons below.
        var banner = SceneBuilder.Add<GetTimeAttackLevelData>(canvas, new { remainingTimeText = FirstScreen.Text(scene, canvas, "EventTimer") });
        var play = FirstScreen.Button(scene, canvas, "PlayButton", banner.SelectCampaignMode);
        var timeAttack = FirstScreen.Button(scene, canvas, "TimeAttackButton", banner.SelectTimeAttackMode);
        // The overlay starts hidden; the tutorial manager decides whether to show it.
        var overlay = scene.Object("TutorialOverlay", canvas, false);
        SceneBuilder.Add<TATutorialManager>(canvas, new
        {
            tutorialObject = overlay, firstButtonHighlight = scene.Object("PlayHighlight", canvas, false), secondButtonHighlight = scene.Object("TimeAttackHighlight", canvas, false),
            dialogueText = FirstScreen.Text(scene, overlay, "Dialogue"), dialogues = new[] { "A new event is on!" }, firstButton = play, timeAttackButton = timeAttack,
        });
        scene.Wake();
    }

    [Fact]
    public void TheBannerCountsDownToTheFirstActiveEventsExpiryThenShowsEventExpired()
    {
        // An inactive event with a sooner expiry must be skipped in favour of the active one.
        Event(3, 60, false);
        // 26 h 3 min 30 s from now.
        var t = Event(5, 26 * 3600 + 3 * 60 + 30);
        Load("Home", Home);
        WaitFor(() => !string.IsNullOrEmpty(Text("EventTimer")));
        // Minutes are not zero-padded. Seconds may have dropped from 30 to anywhere in 0–29 by the
        // time the text is read.
        Assert.Matches("^26H: 3M: [12]?[0-9]S$", Text("EventTimer"));
        Assert.Equal(105, GetTimeAttackLevelData.levelReward);

        // Moving the expiry to one second away and reloading makes the countdown run out.
        lock (GameServer.Store) t.Expiry = DateTime.UtcNow.AddSeconds(1);
        Load("Home", Home);
        WaitFor(() => Text("EventTimer") == "Event Expired");
    }

    [Fact]
    public void TheTutorialHighlightsPlayOnceThenOpensTheTimeAttackButton()
    {
        Load("Home", Home);
        var timeAttack = SceneBuilder.Find<Button>("TimeAttackButton");
        // On a first visit the tutorial shows its dialogue, highlights Play and keeps the
        // time-attack button disabled.
        Assert.Equal("A new event is on!", Text("Dialogue"));
        Assert.NotNull(GameObject.Find("PlayHighlight"));
        Assert.False(timeAttack.interactable);
        // After 2.6 s the overlay has closed again.
        Engine.Run(2.6f);
        Assert.Null(GameObject.Find("TutorialOverlay"));

        Click("PlayButton");
        // One frame lets the click's effects apply.
        Engine.Step();
        Assert.Null(GameObject.Find("PlayHighlight"));
        Assert.NotNull(GameObject.Find("TimeAttackHighlight"));
        Assert.True(timeAttack.interactable);

        // On a second load the finished tutorial is not shown again and the button stays enabled.
        Load("Home", Home);
        Assert.Null(GameObject.Find("TutorialOverlay"));
        Assert.True(SceneBuilder.Find<Button>("TimeAttackButton").interactable);
    }

    /// <summary>The time-attack level (an addressable) holds its finish line, which shows the race-over view prefab.</summary>
    static void TimeAttackLevel()
    {
        var scene = new SceneBuilder();
        var view = scene.Prefab("TimeAttackRaceOver");
        // The race-over script sits on a prefab; its win canvas, stats panel and wipe effect start
        // inactive.
        var over = SceneBuilder.Add<TimeAttackRaceOverCanvasScript>(view);
        var win = scene.Object("WinCanvas", view, false);
        var stats = scene.Object("StatsPanel", win, false);
        SceneBuilder.Add<Animator>(stats);
        SceneBuilder.Add<LevelEndStatsTimeAttack>(stats, new { DisplayArray = new[] { new LevelEndFieldClass(), new LevelEndFieldClass() } });
        SceneBuilder.Set(over, new { winCanvas = win, statsPanel = stats, wipeEffect = scene.Object("Wipe", view, false) });
        // The button's first listener is FuelDeduct and Home is added after it, so fuel is spent
        // before leaving for Home.
        FirstScreen.Button(scene, win, "HomeButton", over.FuelDeduct).onClick.AddListener(over.Home);

        var level = scene.Prefab("TimeAttackLevel");
        var line = scene.Object("TimeAttackFinishLine", level);
        // The finish line sits at RaceLevel's Finish x, with a trigger collider so the car's
        // arrival can be sent as a trigger message.
        line.transform.position = new Vector3(Finish, 0f);
        SceneBuilder.Add<BoxCollider2D>(line).isTrigger = true;
        SceneBuilder.Add<AudioSource>(line);
        SceneBuilder.Add<TimeAttackFinishLine>(line, new { raceOverPanelPrefab = view });
        // Registered as an asset under the address New_LevelManager is pointed at below.
        Engine.Assets["TimeAttackLevel"] = level;
    }

    [Fact]
    public void AFinishedTimeAttackRacePostsThePlayersTimeForTheEventsLevelAndHomeSpendsFuel()
    {
        var player = LogIn();
        var t = Event(7, 3600);
        // Marks the tutorial as shown so the time-attack button can be clicked straight away.
        PlayerPrefs.SetInt("TutorialShown", 1);
        Load("Home", Home);
        WaitFor(() => !string.IsNullOrEmpty(Text("EventTimer")));
        Click("TimeAttackButton");

        UnityEngine.Object.DestroyImmediate(SpawnManager.Instance.gameObject); // the race's own holds the garage's car
        // Builds RaceLevel's race scene in place of Home.
        Build();
        TimeAttackLevel();
        // New_LevelManager is then expected to load the time-attack level prefab by this address.
        SceneBuilder.Set(New_LevelManager.Instance, new { levelAddress = "TimeAttackLevel" });
        new GameObject("StartLevel").AddComponent<StartLevel>();
        var countdown = UnityEngine.Object.FindObjectOfType<Countdown>();
        WaitFor(() => countdown.isCountDownComplete);
        Assert.NotNull(GameObject.Find("TimeAttackFinishLine"));
        // Three seconds of racing; the time read after the finish should be about 3.
        Engine.Run(3f);
        var car = Car;
        // The car reaching the line is sent directly as a trigger with the car's collider.
        Engine.Send(GameObject.Find("TimeAttackFinishLine"), "OnTriggerEnter2D", car.GetComponent<BoxCollider2D>());
        float time = countdown.GetCurrentTime();
        // At the finish the car is hidden and the top dashboard removed.
        Assert.False(car.gameObject.activeSelf);
        Assert.Null(GameObject.Find("TopDashboard"));

        // The posted time reaches the store asynchronously, so the test waits until the event's
        // Best holds the player's id.
        WaitFor(() => { lock (GameServer.Store) return t.Best.ContainsKey(player.Id); });
        Assert.NotNull(GameObject.Find("StatsPanel"));
        // The stored best must match the countdown's time to two decimals.
        Assert.Equal(time.ToString("F2"), t.Best[player.Id].ToString("F2"));
        Assert.Equal(3f, time, 1);

        Click("HomeButton");
        // Home loads and the server's fuel drops from 5 to 4.
        WaitFor(() => SceneManager.GetActiveScene().name == "Home" && player.Fuel == 4);
    }

    /// <summary>The leaderboard panel: ten rows, the player's own row, the event's time left and the reward boxes.</summary>
    static void Board()
    {
        var scene = new SceneBuilder();
        var panel = scene.Object("LeaderboardPanel");
        // Each row is pre-filled with "-" so the test can tell that unused rows get cleared to
        // empty text.
        TextMeshProUGUI[] Rows(string name) => Enumerable.Range(0, 10).Select(i => FirstScreen.Text(scene, panel, name + i)).Select(t => { t.text = "-"; return t; }).ToArray();
        GameObject Box(string name, GameObject parent = null) => SceneBuilder.Add<Animator>(scene.Object(name, parent ?? panel, false)).gameObject;
        GameObject[] uncommon = { Box("Uncommon0"), Box("Uncommon1") }, glows = Enumerable.Range(0, 4).Select(i => Box("Glow" + i)).ToArray();
        // CommonBox's image starts disabled, and the Common reward box is its child.
        var commonBox = SceneBuilder.Add<Image>(scene.Object("CommonBox", panel));
        commonBox.enabled = false;
        GameObject legendary = Box("Legendary"), epic = Box("Epic"), rare = Box("Rare"), common = Box("Common", commonBox.gameObject);
        SceneBuilder.Add<Leaderboard>(panel, new
        {
            rankTexts = Rows("Rank"), usernameTexts = Rows("Name"), timeTexts = Rows("Time"), playerRankText = FirstScreen.Text(scene, panel, "MyRank"),
            playerUsernameText = FirstScreen.Text(scene, panel, "MyName"), playerTimeText = FirstScreen.Text(scene, panel, "MyTime"),
            remainingTimeText = FirstScreen.Text(scene, panel, "TimeLeft"), legendaryReward = legendary, epicReward = epic, rareReward = rare,
            uncommonRewards = uncommon, commonReward = common, legendaryAnimator = legendary.GetComponent<Animator>(), epicAnimator = epic.GetComponent<Animator>(),
            rareAnimator = rare.GetComponent<Animator>(), uncommonAnimators = uncommon.Select(u => u.GetComponent<Animator>()).ToArray(),
            commonAnimator = common.GetComponent<Animator>(), panel, rewardBackGlows = glows,
            nextButton = SceneBuilder.Add<Button>(scene.Object("NextButton", panel)), nextButtonText = FirstScreen.Text(scene, panel, "NextText"),
        });
        scene.Wake();
    }

    static void Saved(TimeAttack t, string name, float time)
    {
        // Creates a throwaway player for the name and records their best time on the event.
        lock (GameServer.Store) t.Best[GameServer.Store.CreatePlayer(name + "@example.com", name, null).Id] = time;
    }

    [Fact]
    public void TheLeaderboardListsTheSavedTimesFastestFirstClearsUnusedRowsAndShowsThePlayerOutsideTheTopTen()
    {
        var me = LogIn();
        // Two hours left, so the leaderboard's time-left text starts with 1H: 59M.
        var t = Event(4, 7200);
        Saved(t, "ann", 12.4f);
        Saved(t, "bob", 10.5f);
        // The logged-in player's 30 s is slower than both saved times.
        lock (GameServer.Store) t.Best[me.Id] = 30f;
        Load("Home", Home);
        WaitFor(() => !string.IsNullOrEmpty(Text("EventTimer")));
        // Home is loaded first so the banner has fetched the event before the leaderboard opens.
        Load("Leaderboard", Board);
        WaitFor(() => Text("Rank0") == "1");
        // Sorted ascending: 10.5, 12.4, then the player's 30.0, each with one decimal and "sec".
        Assert.Equal(new[] { "bob 10.5 sec", "ann 12.4 sec", "racer 30.0 sec" }, Enumerable.Range(0, 3).Select(i => Text("Name" + i) + " " + Text("Time" + i)));
        Assert.All(Enumerable.Range(3, 7), i => Assert.Equal("", Text("Rank" + i) + Text("Name" + i) + Text("Time" + i)));
        // The player's own row stays empty while they are inside the top ten.
        Assert.Equal("", Text("MyRank"));
        Assert.Equal(GetTimeAttackLevelData.formattedExpiryTime, Text("TimeLeft"));
        Assert.StartsWith("1H: 59M", Text("TimeLeft"));
        Assert.True(SceneBuilder.Find<Button>("NextButton").interactable);
        // At third place the rare box and third glow show but the legendary box does not.
        Assert.True(GameObject.Find("Legendary") == null && GameObject.Find("Rare") != null && GameObject.Find("Glow2") != null);

        // Times 13 to 20 s add eight players between 12.4 and 30. That makes ten faster players,
        // so the player ranks 11th and the tenth row holds the 20.0 s time.
        for (int i = 0; i < 8; i++) Saved(t, "p" + i, 13 + i);
        Load("Leaderboard", Board);
        WaitFor(() => Text("MyRank") == "11");
        Assert.Equal(("p7", "20.0 sec", "racer 30.0 sec"), (Text("Name9"), Text("Time9"), Text("MyName") + " " + Text("MyTime")));
        // Outside the top ten the common reward is shown, inside its now enabled CommonBox image.
        Assert.True(SceneBuilder.Find<Image>("CommonBox").enabled && GameObject.Find("Common") != null && GameObject.Find("Legendary") == null);
    }
}
