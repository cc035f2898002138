/*
 * Checks the car catalogue, car ownership, the free car claim, garage upgrades and showroom
 * browsing against the in-process game server. Each test builds a scene with SceneBuilder and
 * wakes it. It then drives the scene with clicks and uses WaitFor until the server's replies have
 * been applied. Owner chains Cars, LogIn and server-side grants, and the catalogue load is awaited
 * only after login. Ui fills a component's serialized UI fields by reflection, so Text and Click
 * can find them by field name. Message reads a popup and closes it before the next click.
 */
using System;
using System.Linq;
using System.Reflection;
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CarTests : EngineTest
{
    /// <summary>The persistent SpawnManager as the first scene holds it: the game's cars under the catalogue's ids, six empty level slots each.</summary>
    static SpawnManager Cars()
    {
        var scene = new SceneBuilder();
        // Builds one Car per catalogue model, in catalogue order, so CarName index i matches
        // position i in Cars. Each car gets six empty level slots for the catalogue load to fill,
        // and an AI asset key of its name plus "AI" (Viper gives "ViperAI", checked below).
        var cars = GameServer.Store.CarModels.Select((m, i) => new Car
        {
            id = m.Id, carName = m.Name, CarName = (CarName)i, carClass = (CarClass)m.Class,
            aiCar = new UnityEngine.AddressableAssets.AssetReference(m.Name + "AI"), carstatsHolder = new CarstatsHolder { level = new Carstat[6] },
        }).ToArray();
        // The anonymous object sets the manager's Cars field before the scene is woken.
        var spawn = SceneBuilder.Add<SpawnManager>(scene.Object("SpawnManager"), new { Cars = cars });
        scene.Wake();
        return spawn;
    }

    /// <summary>A logged-in player with the catalogue loaded, owning these cars at these levels on the server.</summary>
    static Player Owner(params (string car, int level)[] cars)
    {
        // The spawn manager must exist before login, because the catalogue load is then awaited
        // through its CarDataLoaded flag.
        var spawn = Cars();
        var player = LogIn();
        WaitFor(() => spawn.CarDataLoaded);
        // The store is shared with the in-process server, so grants are made under its lock.
        lock (GameServer.Store)
        {
            // GiveCar returns the owned record, whose level is then set. With no arguments the
            // player owns nothing.
            foreach (var (car, level) in cars) GameServer.Store.GiveCar(player, car).level = level;
        }
        return player;
    }

    /// <summary>Adds T and gives each of its unset image, text and button fields an object named after the field, as the scene wires them.</summary>
    static T Ui<T>(SceneBuilder scene, GameObject go) where T : Component
    {
        var ui = SceneBuilder.Add<T>(go);
        // Scans public and private instance fields, but only those Unity would serialize (public
        // or marked SerializeField) are filled.
        foreach (var f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            Type t = f.FieldType;
            bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
            // Skips fields that already hold a value, and every type except Image,
            // TextMeshProUGUI, Button and GameObject.
            if (!serialized || f.GetValue(ui) != null || t != typeof(Image) && t != typeof(TextMeshProUGUI) && t != typeof(Button) && t != typeof(GameObject)) continue;
            // The child is named after the field, so tests look it up as Text("G_CarName") or
            // Click("UpgradeButton").
            var child = scene.Object(f.Name, go);
            // A Button child also gets an Image, as a scene's button would carry one.
            if (t == typeof(Button)) child.AddComponent<Image>();
            // GameObject fields take the child itself. Other fields take a new component of the
            // field's type on it.
            f.SetValue(ui, t == typeof(GameObject) ? child : child.AddComponent(t));
        }
        return ui;
    }

    /// <summary>A garage's five class buttons F, C, B, A, S and five stars.</summary>
    static (Button[] buttons, GameObject[] Stars) ClassesAndStars(SceneBuilder scene, GameObject canvas, Action<int> pressed)
    {
        // Index i follows "FCBAS", so ClassF passes 0 and ClassS passes 4, and buttons[2] is
        // ClassB.
        var buttons = "FCBAS".Select((c, i) => FirstScreen.Button(scene, canvas, "Class" + c, () => pressed(i))).ToArray();
        // Each class button gets an Image so tests can read its colour.
        foreach (var b in buttons) b.gameObject.AddComponent<Image>();
        // Stars start inactive, and tests count the active ones as the shown level.
        return (buttons, Enumerable.Range(0, 5).Select(i => scene.Object("Star" + i, canvas, false)).ToArray());
    }

    static string Message()
    {
        // Waits for the popup, reads it and closes it. The step lets the close take effect before
        // the test clicks again.
        WaitFor(() => SceneBuilder.Find<TMP_Text>("MessageText") != null);
        string text = Text("MessageText");
        Click("CloseMessageButton");
        Engine.Step();
        return text;
    }

    [Fact]
    public void CatalogueFillsEveryLevelOfTheCars()
    {
        var spawn = Cars();
        LogIn();
        WaitFor(() => spawn.CarDataLoaded);

        // CarName 3 is the fourth catalogue car, Viper, and CarLevel 2 reads its third level slot.
        var viper = spawn.GetCarStat((CarName)3, (CarLevel)2);
        Assert.Equal((20f, 62f, 3f, 600f), (viper.topSpeed, viper.maxHealth, viper.accleration, viper.PriceToUpgrade));
        Assert.Equal(27f, spawn.GetCarStat((CarName)5, (CarLevel)5).topSpeed);
        Assert.Equal("ViperAI", spawn.GetAddressableAi((CarName)3).RuntimeKey);
    }

    [Fact]
    public void OwnedCarsAreMarkedWithTheirLevels()
    {
        // Viper (index 3) is owned at level 2 and Apex (index 5) at level 0, which is why the
        // ownership flags below are true at 3 and 5.
        Owner(("car-viper", 2), ("car-apex", 0));
        GameDataManager.instance.CarAsNFTGarage();
        WaitFor(() => GameDataManager.instance.CarDataLoaded);
        LoadingCanvas.Instance = null; // a scene without the loading canvas
        var owned = SpawnManager.Instance.GetPlayerCars(true);
        GameDataManager.instance.UpdateOwnedCarsStatus();

        Assert.Equal(new[] { ("Viper", 2), ("Apex", 0) }, owned.Select(c => (c.carName, c.CarLevel)));
        Assert.Equal(new[] { false, false, false, true, false, true }, SpawnManager.Instance.Cars.Select(c => c.Owned));
        Assert.Equal(20f, SpawnManager.Instance.GetCarStat((CarName)3).topSpeed);
        Assert.Null(SpawnManager.Instance.GetCarStat((CarName)0));
        Assert.Equal(1, PlayerPrefs.GetInt("HasOwnedCars"));
    }

    /// <summary>The main menu's free car welcome screen, its car picker and the buttons that drive it.</summary>
    static GameObject Welcome()
    {
        var scene = new SceneBuilder();
        // The welcome screen starts inactive, and FreecarEnabler decides whether to show it.
        var welcome = scene.Object("WelcomeScreen", active: false);
        var picker = Ui<CarfetchScript>(scene, welcome);
        FirstScreen.Button(scene, welcome, "NextCar", picker.Next);
        FirstScreen.Button(scene, welcome, "ClaimCar", picker.SaveCar);
        SceneBuilder.Add<FreecarEnabler>(scene.Object("FreeCar"), new { WelcomeScreen = welcome });
        scene.Wake();
        return welcome;
    }

    [Fact]
    public void ClaimingAFreeCarMakesItOwned()
    {
        var player = Owner();
        var welcome = Welcome();
        // Waits for the picker to show its first car before it is moved on.
        WaitFor(() => Text("TM_CarName") == "Rookie");
        Click("NextCar");
        // NextCar moves from Rookie to Scout, whose shown speed is 108.
        Assert.Equal(("Scout", "108"), (Text("TM_CarName"), Text("t_Speed")));
        Click("ClaimCar");

        // Ownership only shows up once the claim has gone through the server and back.
        WaitFor(() => GameDataManager.instance.nftCars.user_owned_cars.Length == 1);
        Assert.False(welcome.activeSelf);
        Assert.Equal("car-scout", GameDataManager.instance.nftCars.user_owned_cars[0].car_uid);
        Assert.True(player.ClaimedFreeNft && GameDataManager.instance.DataHolder.data.has_claimed_free_nft);
    }

    [Fact]
    public void AClaimedPlayerIsNotWelcomedAndASecondClaimIsRefused()
    {
        var player = Owner();
        lock (GameServer.Store) player.ClaimedFreeNft = true;
        // The claim flag is set on the server, and the client only sees it after this data
        // refresh.
        GameDataManager.instance.PlayerDataUpdate();
        WaitFor(() => GameDataManager.instance.DataHolder.data.has_claimed_free_nft);
        var welcome = Welcome();
        // One step lets FreecarEnabler run. It keeps the screen hidden for a player who has
        // already claimed.
        Engine.Step();
        Assert.False(welcome.activeSelf);

        // Forces the screen open so the server-side refusal of a second claim is tested.
        welcome.SetActive(true);
        WaitFor(() => Text("TM_CarName") == "Rookie");
        Click("ClaimCar");
        Assert.Equal("You have already claimed free car", Message());
        Assert.Empty(player.Cars);
    }

    [Fact]
    public void GarageShowsTheOwnedCarAndAnUpgradeRaisesItsLevel()
    {
        // Rookie, Scout and Viper start at level 0 and Apex at 5. Player.Cars follows this grant
        // order.
        var player = Owner(("car-rookie", 0), ("car-scout", 0), ("car-viper", 0), ("car-apex", 5));
        var scene = new SceneBuilder();
        var canvas = scene.Object("Garage");
        var garage = Ui<OuterGarageCanvas>(scene, canvas);
        var (buttons, Stars) = ClassesAndStars(scene, canvas, garage.OnClassBtnPressed);
        SceneBuilder.Set(garage, new { buttons, Stars });
        // The upgrade button is wired by hand, since Ui only creates it.
        canvas.transform.Find("UpgradeButton").GetComponent<Button>().onClick.AddListener(garage.UpGradeCar);
        scene.Wake();

        WaitFor(() => Text("G_CarName") == "Rookie");
        // At level 0 no star is lit, the upgrade costs 100, and speed 101 plus 7 gives the 108
        // shown after the upgrade.
        Assert.Equal(("100", "101", "+ 7", 0), (Text("t_UpGradeCost"), Text("t_Speed"), Text("t_Diff_Speed"), Stars.Count(s => s.activeSelf)));
        Click("UpgradeButton");
        Assert.Equal("Car Upgraded Successfully!!!!", Message());
        Assert.Equal(("200", "108", 1), (Text("t_UpGradeCost"), Text("t_Speed"), Stars.Count(s => s.activeSelf)));
        // The coins trace from 500: 500 - 100 = 400 here, Scout's upgrade leaves 300, and Viper's
        // leaves 0.
        Assert.Equal((1, 400f), (player.Cars[0].level, player.Coins));
        garage.NextOption();
        Click("UpgradeButton");
        Assert.Equal("Car Upgraded Successfully!!!!", Message());
        Assert.Equal(("Scout", "200", 300f), (Text("G_CarName"), Text("t_UpGradeCost"), player.Coins));

        Click("ClassB");
        Click("UpgradeButton");
        Assert.Equal("Car Upgraded Successfully!!!!", Message());
        Assert.Equal(("Viper", "600", 1), (Text("G_CarName"), Text("t_UpGradeCost"), Stars.Count(s => s.activeSelf)));
        Click("UpgradeButton");
        // At 0 coins Viper's 600 upgrade is refused, and every level and the coins stay unchanged.
        Assert.Equal("You don't have enough coins.", Message());
        Assert.Equal(("Viper", 1, 1, 1, 0f), (Text("G_CarName"), player.Cars[0].level, player.Cars[1].level, player.Cars[2].level, player.Coins));

        Click("ClassF");
        // ClassF goes back to Rookie and NextOption moves to Scout, whose 200 upgrade is also
        // refused.
        garage.NextOption();
        Click("UpgradeButton");
        Assert.Equal(("You don't have enough coins.", "Scout"), (Message(), Text("G_CarName")));
        Click("ClassB");
        Assert.Equal("Viper", Text("G_CarName"));
        Click("ClassS");
        // Apex at level 5 fills the last of six slots, so there is no cost and both differences
        // are zero.
        Assert.Equal(("Apex", "Maxed Out", "+ 0", "+ 0"), (Text("G_CarName"), Text("t_UpGradeCost"), Text("t_Diff_Speed"), Text("t_Diff_Durability")));
    }

    [Fact]
    public void GarageClassButtonsGoFromFToS()
    {
        // Only Viper (class B) and Apex (class S) are owned, so class F has no car.
        Owner(("car-viper", 0), ("car-apex", 1));
        GameDataManager.instance.CarAsNFTGarage();
        WaitFor(() => GameDataManager.instance.CarDataLoaded);
        var scene = new SceneBuilder();
        var canvas = scene.Object("Menu");
        var menu = Ui<New_CanvasManager>(scene, canvas);
        var (buttons, Stars) = ClassesAndStars(scene, canvas, menu.OnClassBtnPressed);
        SceneBuilder.Set(menu, new { buttons, Stars });
        scene.Wake();

        menu.GarageUpdate();
        // The first owned car is shown, and its class button, ClassB, is white.
        Assert.Equal(("Viper", Color.white), (Text("G_CarName"), buttons[2].GetComponent<Image>().color));
        Click("ClassS");
        Assert.Equal(("Apex", 1), (Text("G_CarName"), Stars.Count(s => s.activeSelf)));
        Click("ClassF");
        // A class with no owned car shows an empty name and "?" for speed.
        Assert.Equal(("", "?"), (Text("G_CarName"), Text("t_Speed")));
    }

    [Fact]
    public void CarManagerNextAndPreviousShowTheNextCar()
    {
        var scene = new SceneBuilder();
        var showroom = scene.Object("Showroom");
        var cars = new[] { "Rookie", "Scout", "Viper" }.Select(n => scene.Object(n, showroom, false)).ToArray();
        // Top speeds are 10, 20 and 30 for Rookie, Scout and Viper.
        var stats = cars.Select((c, i) => SceneBuilder.Add<CarStats>(c, new { topSpeed = 10f * (i + 1) })).ToList();
        var db = ScriptableObject.CreateInstance<CarDB>();
        db.carSelections = cars.Select(c => new CarSelection { carName = c.name }).ToArray();
        var manager = Ui<CarManager>(scene, showroom);
        SceneBuilder.Set(manager, new { carDB = db, carObjects = cars.ToList(), carStats = stats, isCarSelected = true, selectedCarSprite = showroom.AddComponent<SpriteRenderer>() });
        scene.Wake();
        Engine.Step();

        manager.NextOption();
        // Scout's top speed 20 fills the speed bar to 0.2.
        Assert.Equal((false, true, "Scout", 0.2f), (cars[0].activeSelf, cars[1].activeSelf, Text("carNameText"), SceneBuilder.Find<Image>("topSpeedUI").rectTransform.anchorMax.x));
        manager.PrevOption();
        // From Scout, two steps back go to Rookie and then wrap to Viper, and index 2 is saved as
        // selectedOption.
        manager.PrevOption();
        Assert.Equal((false, true, "Viper"), (cars[1].activeSelf, cars[2].activeSelf, Text("carNameText")));
        Assert.Equal(2, PlayerPrefs.GetInt("selectedOption"));
    }
}
