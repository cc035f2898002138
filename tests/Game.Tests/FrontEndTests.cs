using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

public class FrontEndTests : EngineTest
{
    [Fact]
    public void CarSelectionCyclesThroughTheCarsAndSavesTheChoice()
    {
        var scene = new SceneBuilder();
        var showroom = scene.Object("Showroom");
        // Only Car0 starts active.
        var cars = new[] { scene.Object("Car0", showroom), scene.Object("Car1", showroom, false), scene.Object("Car2", showroom, false) };
        var selection = SceneBuilder.Add<N_CarSelection>(showroom, new { cars });
        scene.Wake();
        Engine.Step();

        // Going back from the first car wraps to the last.
        selection.PreviousCar();
        Assert.True(cars[2].activeSelf);
        Assert.False(cars[0].activeSelf);
        selection.NextCar();
        // Two steps forward from Car2 wrap to Car0 and then Car1, the index StartGame stores.
        selection.NextCar();
        selection.StartGame();

        Assert.True(cars[1].activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("selectedCar"));
    }

    static GameObject Intro()
    {
        var scene = new SceneBuilder();
        var ui = SceneBuilder.Add<UIManager>(scene.Object("UIManager"));
        // The skip button starts hidden inside its canvas.
        var skip = SceneBuilder.Add<Button>(scene.Object("SkipButton", scene.Object("SkipCanvas"), false));
        skip.onClick.AddListener(ui.LoadNextScene);
        var video = scene.Object("IntroVideo");
        SceneBuilder.Add<VideoPlayer>(video);
        // The length of "intro.mp4" comes from VideoPlayer.urlLengths, which each test sets.
        SceneBuilder.Add<VideoManager>(video, new { videourl = "intro.mp4", skipButton = skip, rawImage = scene.Object("RawImage"), uiManager = ui });
        scene.Wake();
        return video;
    }

    static void Home()
    {
        var scene = new SceneBuilder();
        SceneBuilder.Add<New_LevelManager>(scene.Object("LevelManager"), new { LevelHolder = FirstScreen.Levels() });
        // The fade canvas starts hidden.
        var fade = scene.Object("FadeCanvas", null, false);
        SceneBuilder.Add<Image>(fade);
        var fadeEffect = SceneBuilder.Add<Animator>(fade);
        SceneBuilder.Add<New_CanvasManager>(scene.Object("CanvasManager"), new { garageCanvas = scene.Object("GarageCanvas", null, false), FadeCanvas = fade, fadeEffect });
        var start = scene.Object("StartCanvas");
        SceneBuilder.Add<StartScreen>(start, new { startButton = SceneBuilder.Add<Button>(scene.Object("StartButton", start)) });
        SceneBuilder.Add<SomethingImportantPanel>(scene.Object("ImportantPanel"), new { tapToPlay = scene.Object("TapToPlay", null, false), raceCadeLogo = scene.Object("Logo", null, false) });
        var terms = scene.Object("Terms");
        FirstScreen.Button(scene, terms, "AcceptTermsButton", SceneBuilder.Add<TermsAndConditionCanvas>(scene.Object("TermsCanvas"), new { Mainobj = terms }).AcceptButton);
        scene.Wake();
    }

    static void Relaunch()
    {
        // Prefs are saved before the reset, so the next launch reads what this one wrote.
        PlayerPrefs.Save();
        Engine.Reset();
        PlayerPrefs.Reload();
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so this means the object is active in the
    /// hierarchy.
    /// </summary>
    static bool Shown(string name) => GameObject.Find(name) != null;

    [Fact]
    public void IntroPlaysOnFirstLaunchOnlyAndTheStartButtonOpensTheGarage()
    {
        // The intro is 8 seconds long. The skip button appears between 5 and 5.1 s, and Home loads
        // after the intro ends.
        VideoPlayer.urlLengths["intro.mp4"] = 8;
        Engine.SceneBuilders["Home"] = Home;
        var video = Intro().GetComponent<VideoPlayer>();
        Engine.Run(5f);
        Assert.True(video.isPlaying);
        Assert.False(Shown("SkipButton"));
        Engine.Run(0.1f);
        Assert.True(Shown("SkipButton"));
        Assert.Equal("Intro", SceneManager.GetActiveScene().name);
        Engine.Run(3f);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        // On first launch the important panel and the terms show, while tap-to-play and the logo
        // do not.
        Assert.True(!Shown("TapToPlay") && !Shown("Logo") && Shown("ImportantPanel") && Shown("Terms"));

        Click("StartButton");
        // The garage and the fade are up 2.1 s after Start, and the fade is gone 2 s later.
        Engine.Run(2.1f);
        Assert.True(Shown("GarageCanvas") && Shown("FadeCanvas"));
        Engine.Run(2f);
        Assert.False(Shown("FadeCanvas"));
        // The terms are accepted before the relaunch, which then shows neither the terms nor the
        // intro.
        Click("AcceptTermsButton");

        Relaunch();
        Engine.SceneBuilders["Home"] = Home;
        video = Intro().GetComponent<VideoPlayer>();
        Engine.Run(0.03f);
        // On the second launch the intro is skipped, and Home is active within 0.03 s.
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Assert.False(video.isPlaying);
        Assert.True(Shown("TapToPlay") && Shown("Logo") && !Shown("ImportantPanel") && !Shown("Terms"));

        // With a 2-second clip, ChangeScene moves to SelectionScreen between 2.9 and 3.1 s.
        var cut = new GameObject("CutScene");
        cut.AddComponent<VideoPlayer>().clip = new VideoClip("cut", 2);
        cut.AddComponent<ChangeScene>();
        Engine.Run(2.9f);
        Assert.Equal("Home", SceneManager.GetActiveScene().name);
        Engine.Run(0.2f);
        Assert.Equal("SelectionScreen", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void EscapeTogglesTheExitPanelYesQuitsAndSettingsApply()
    {
        var scene = new SceneBuilder();
        var root = scene.Object("ExitCanvas");
        var panel = scene.Object("ExitPanel", root, false);
        var exit = SceneBuilder.Add<ExitPanelManager>(root, new { exitPanel = panel });
        FirstScreen.Button(scene, panel, "YesButton", exit.OnYesButtonPressed);
        FirstScreen.Button(scene, panel, "NoButton", exit.OnNoButtonPressed);
        var settings = scene.Object("SettingCanvas");
        var main = scene.Object("SettingsPanel", settings, false);
        var slider = SceneBuilder.Add<Slider>(scene.Object("MusicSlider", main));
        // The slider sets the mixer's "music" level in decibels: 0.1 gives -20 and 1 gives 0.
        slider.value = 0.1f;
        var mixer = new UnityEngine.Audio.AudioMixer();
        var canvas = SceneBuilder.Add<SettingCanvas>(settings, new { MainCanvas = main, Musicslider = slider, notificationOn = scene.Object("NotifyOn", main), notificationOff = scene.Object("NotifyOff", main, false), mixer });
        // Slider changes reach SetVolume only through this listener.
        slider.onValueChanged.AddListener(_ => canvas.SetVolume());
        FirstScreen.Button(scene, settings, "SettingsButton", canvas.Enable_SettingCanvas);
        FirstScreen.Button(scene, main, "NotifyButton", canvas.EnableNotifications);
        scene.Wake();
        Engine.Step();

        Assert.True(mixer.GetFloat("music", out float music) && Mathf.Approximately(-20f, music));
        Click("SettingsButton");
        slider.value = 1f;
        // One press turns notifications from on to off.
        Click("NotifyButton");
        Assert.True(mixer.GetFloat("music", out music) && music == 0f);
        Assert.True(Shown("NotifyOff") && !Shown("NotifyOn"));

        void Escape()
        {
            Input.PressKey(KeyCode.Escape);
            Engine.Step();
        }
        // Each Escape toggles the panel. No closes it, and Yes requests quit.
        Escape();
        Assert.True(panel.activeSelf);
        Escape();
        Assert.False(panel.activeSelf);
        Escape();
        Click("NoButton");
        Assert.False(panel.activeSelf);
        Escape();
        Click("YesButton");
        Assert.True(Engine.QuitRequested);
    }

    // The tutorial track is a level prefab, instantiated as levels are.
    static void Track()
    {
        var scene = new SceneBuilder();
        var track = scene.Prefab("TutorialTrack");
        var box = scene.Object("DialogueBox", track);
        var dialogue = SceneBuilder.Add<DialogueManager>(scene.Object("DialogueManager", track), new { dialogueBox = box, dialogueText = FirstScreen.Text(scene, box, "DialogueText"), dialogueBoxAnimator = SceneBuilder.Add<Animator>(box) });
        SceneBuilder.Add<DialogueTrigger>(scene.Object("Trigger", track), new { dialogueManager = dialogue, dialogue = "Tilt to steer" });
        SceneBuilder.Add<TutorialOver>(scene.Object("FinishLine", track), new { dialogueManager = dialogue });
        // The track's triggers are driven with this collider, tagged "Player".
        SceneBuilder.Add<BoxCollider2D>(scene.Object("Player")).tag = "Player";
        scene.Wake();
        // The track exists in the scene only once the prefab is instantiated.
        Object.Instantiate(track);
    }

    /// <summary>
    /// This delivers OnTriggerEnter2D directly, without physics.
    /// </summary>
    static void Drive(string through) => Engine.Send(GameObject.Find(through), "OnTriggerEnter2D", GameObject.Find("Player").GetComponent<BoxCollider2D>());

    [Fact]
    public void TutorialPagesAdvanceAndCloseAndACompletedTutorialHidesItsDialogue()
    {
        var scene = new SceneBuilder();
        var root = scene.Object("TutorialCanvas");
        var panel = scene.Object("TutorialPanel", root, false);
        var content = scene.Object("TutorialContent", root, false);
        var tutorial = SceneBuilder.Add<EnableOrDisableTutorial>(root, new { tutorialPanel = panel, tutorialContent = content });
        FirstScreen.Button(scene, panel, "PlayTutorialButton", tutorial.PlayTutorial);
        var page = FirstScreen.Text(scene, content, "PageText");
        SceneBuilder.Add<TutorialManager>(content, new { dialogueText = page, dialogues = new[] { "Welcome", "Collect fuel", "Go!" }, nextButton = SceneBuilder.Add<Button>(scene.Object("NextButton", content)) });
        var pages = new[] { 1, 2 }.Select(i => Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero)).ToArray();
        var image = SceneBuilder.Add<Image>(scene.Object("HowToPlay"));
        SceneBuilder.Add<SpriteChanger>(image.gameObject, new { imageComponent = image, sprites = pages });
        scene.Wake();
        Track();
        Engine.Step();

        // Each click shows the next help page, and after the last page the image is hidden.
        Input.PressMouseButton(0);
        Engine.Step();
        Assert.Same(pages[1], image.sprite);
        Input.PressMouseButton(0);
        Engine.Step();
        Assert.False(Shown("HowToPlay"));

        tutorial.ActivateTutorial();
        // Play is clicked 1.1 s after activation.
        Engine.Run(1.1f);
        Click("PlayTutorialButton");
        Engine.Step();
        Assert.Equal("Welcome", page.text);
        Click("NextButton");
        Click("NextButton");
        // The last page uses font size 36.
        Assert.Equal(("Go!", 36f), (page.text, page.fontSize));
        Click("NextButton");
        Assert.False(content.activeSelf);

        Drive("Trigger");
        // The dialogue pauses the game with time scale 0, and by 6.1 s it has closed and time runs
        // again.
        Assert.Equal((true, "Tilt to steer", 0f), (Shown("DialogueBox"), Text("DialogueText"), Time.timeScale));
        Engine.Run(6.1f);
        Assert.Equal((false, 1f), (Shown("DialogueBox"), Time.timeScale));
        // Crossing the finish line completes the tutorial, and that survives the relaunch below.
        Drive("FinishLine");

        Relaunch();
        Track();
        Engine.Step();
        // After completion the track hides its dialogue box and its trigger.
        Assert.False(Shown("DialogueBox") || Shown("Trigger"));

        var again = new SceneBuilder();
        var shown = again.Object("TutorialContent");
        page = FirstScreen.Text(again, shown, "PageText");
        SceneBuilder.Add<TutorialManager>(shown, new { dialogueText = page, dialogues = new[] { "Welcome" }, nextButton = SceneBuilder.Add<Button>(again.Object("NextButton", shown)) });
        again.Wake();
        Engine.Step();
        // A completed tutorial no longer opens on its first page.
        Assert.NotEqual("Welcome", page.text);
    }

    [Fact]
    public void HelpersHideClampAndLog()
    {
        var scene = new SceneBuilder();
        var root = scene.Object("Menu");
        var popup = scene.Object("Popup", root);
        var hider = SceneBuilder.Add<DisableGameObject>(root, new { objectToDisable = popup, isActive = false });
        var list = SceneBuilder.Add<ScrollRect>(root);
        list.content = (RectTransform)scene.Object("Content", root).transform;
        // Position (-250, 40) is clamped into x -100..0 and y 0..0, giving (-100, 0).
        SceneBuilder.Add<RestrictedScrolling>(root, new { scrollRect = list, minBounds = new Vector2(-100, 0), maxBounds = Vector2.zero });
        SceneBuilder.Add<ClickButton>(root, new { yourButton = FirstScreen.Button(scene, root, "CloseButton", hider.DisableObject) });
        SceneBuilder.Add<ScalingWEBGL>(root);
        scene.Wake();
        string log = null;
        Application.LogCallback listen = (message, trace, type) => log = message;
        // The listener keeps the last logged message. It is removed afterwards because the event
        // is static.
        Application.logMessageReceived += listen;
        list.content.anchoredPosition = new Vector2(-250, 40);
        Engine.Step();
        Click("CloseButton");
        Application.logMessageReceived -= listen;

        Assert.Equal(new Vector2(-100, 0), list.content.anchoredPosition);
        Assert.False(popup.activeSelf);
        Assert.Equal("You have clicked the button!", log);
    }
}
