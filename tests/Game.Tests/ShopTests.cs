/*
 * Drives the coin, gem and fuel shop screens and the race-over fuel button through the in-process
 * game server, checking both the on-screen text and the stored player balances. Each test logs in,
 * optionally seeds balances, and builds a scene with Shop: the profile header plus a canvas of
 * price, quantity and buy widgets. It then wakes the scene and waits for a buy button to turn
 * active before clicking. Every read or write of a Player here holds the GameServer.Store lock. A
 * refused purchase is recognised by the gear loading indicator coming and going while the balances
 * stay as they were.
 */
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTests : EngineTest
{
    /// <summary>
    /// Base of the list endpoints; each test appends the name of the list its shop component
    /// fetches.
    /// </summary>
    const string Api = "https://game-api.example/api/public/v0/";

    /// <summary>The profile header showing the balances, and a shop canvas: a price, a quantity and a hidden buy button per pack, and the Yes/No panel.</summary>
    static (TMP_Text[] prices, TMP_Text[] quantities, Button[] buttons, GameObject panel, Button yes, Button no) Shop(SceneBuilder scene, GameObject canvas)
    {
        SceneBuilder.Set(GameDataManager.instance, new { avtars = new[] { new Avtar() } });
        var header = scene.Object("Header");
        TMP_Text Text(string name, GameObject parent) => FirstScreen.Text(scene, parent, name);
        SceneBuilder.Add<ProfileCanvas>(header, new
        {
            ProfileImage = SceneBuilder.Add<Image>(scene.Object("Avatar", header)),
            XPBar = SceneBuilder.Add<Image>(scene.Object("XPBar", header)),
            usernameText = Text("Username", header),
            txt_Coin = Text("Coins", header),
            txt_Gem = Text("Gems", header),
            txt_Fuel = Text("Fuel", header),
            txt_playerlevel = Text("Level", header),
            txt_numberXP = Text("XP", header),
        });
        // The panel starts inactive, so the Yes and No buttons are active in themselves but hidden
        // until the shop shows the panel.
        var panel = scene.Object("ConfirmPanel", canvas, false);
        Button Press(string name, GameObject parent, bool active = true) => SceneBuilder.Add<Button>(scene.Object(name, parent, active));
        // Buy buttons start inactive; the tests wait for them to turn active as the sign that the
        // price list has arrived and been written into the texts.
        return (new[] { Text("Price0", canvas), Text("Price1", canvas) }, new[] { Text("Quantity0", canvas), Text("Quantity1", canvas) },
            new[] { Press("Buy0", canvas, false), Press("Buy1", canvas, false) }, panel, Press("Yes", panel), Press("No", panel));
    }

    /// <summary>
    /// Coins are left alone. A fresh login holds 0 gems, 500 coins and 5 fuel, as the gem test's
    /// first balance check shows.
    /// </summary>
    static void Set(Player p, float gems, int fuel)
    {
        lock (GameServer.Store)
        {
            p.Gems = gems;
            p.Fuel = fuel;
        }
    }

    /// <summary>
    /// The busy indicator: a request to the server shows it, and waiting for it to vanish means the
    /// request has finished.
    /// </summary>
    static bool GearShown => SceneBuilder.Find<Transform>("GearLoading") != null;

    static void AssertBalances(Player p, float gems, float coins, int fuel)
    {
        lock (GameServer.Store)
        {
            // Compared as one tuple, so a failure prints all three balances at once.
            Assert.Equal((gems, coins, fuel), (p.Gems, p.Coins, p.Fuel));
        }
    }

    [Fact]
    public void CoinsBoughtWithGemsLowerGemsAndRaiseCoinsAndTooFewGemsChangeNothing()
    {
        var p = LogIn();
        // 30 gems are enough for the first pack but leave too few for the second.
        Set(p, 30, 5);
        var scene = new SceneBuilder();
        var canvas = scene.Object("CoinCanvas");
        var (prices, quantities, buttons, panel, yes, no) = Shop(scene, canvas);
        SceneBuilder.Add<CoinsPurchase>(canvas, new { getCoinsAPI = Api + "get-all-coins", coin_prices = prices, coin_quantity = quantities, purchaseButtons = buttons, confirmationPanel = panel, yesButton = yes, noButton = no });
        scene.Wake();
        WaitFor(() => buttons[1].gameObject.activeSelf);
        // The first pack costs 10 gems and gives 500 coins.
        Assert.Equal(("10 Gems", "500 Coins"), (Text("Price0"), Text("Quantity0")));

        Click("Buy0");
        Click("Yes");
        // 500 + 500 = 1000 coins and 30 - 10 = 20 gems, shown in the header once the server
        // answers.
        WaitFor(() => Text("Coins") == "1000");
        Assert.Equal("20", Text("Gems"));
        Assert.Equal("Coins Purchased Successfully", Text("MessageText"));
        Assert.False(GearShown);
        AssertBalances(p, 20, 1000, 5);

        // With 20 gems left the second pack is expected to be refused. The indicator shows at once
        // because the request is in flight, then clears with nothing changed.
        Click("Buy1");
        Click("Yes");
        Assert.True(GearShown);
        WaitFor(() => !GearShown);
        AssertBalances(p, 20, 1000, 5);
    }

    [Fact]
    public void GemPurchaseAddsNothingWhileUnpaidAndThePackOnceWhenPaid()
    {
        var p = LogIn();
        var scene = new SceneBuilder();
        var canvas = scene.Object("GemCanvas");
        var (prices, quantities, buttons, panel, yes, no) = Shop(scene, canvas);
        SceneBuilder.Add<GemPurchase>(canvas, new { getGemsAPI = Api + "get-all-gems", gem_prices = prices, gem_quantity = quantities, purchaseButtons = buttons, confirmationPanel = panel, yesButton = yes, noButton = no });
        scene.Wake();
        WaitFor(() => buttons[0].gameObject.activeSelf);
        Assert.Equal(("99 INR", "100 Gems"), (Text("Price0"), Text("Quantity0")));

        // Buying sends the player to the payment page with their id. The run then gives the shop
        // time to ask the server whether that pack was paid.
        void Buy()
        {
            Click("Buy0");
            Click("Yes");
            Assert.Equal($"https://payment.example/gems_100?userid={p.Id}", Application.lastOpenedURL);
            Engine.Run(10);
            WaitFor(() => !GearShown);
        }
        Buy();
        // Unpaid, the purchase adds nothing.
        AssertBalances(p, 0, 500, 5);

        lock (GameServer.Store)
        {
            GameServer.Store.MarkPaid(p, "gems_100");
        }
        Buy();
        WaitFor(() => Text("Gems") == "100");
        Assert.Equal("Gem Purchased Successfully", Text("MessageText"));
        // A third buy of the already-credited pack must not add another 100 gems.
        Buy();
        AssertBalances(p, 100, 500, 5);
    }

    [Fact]
    public void FuelCanvasOpenedAtHomeTurnsGemsIntoFuelOnlyWithEnoughGems()
    {
        var p = LogIn();
        Set(p, 5, 0);
        var scene = new SceneBuilder();
        // The fuel canvas starts hidden; New_CanvasManager with LoadFuel set, together with
        // HomeScreenInit, is expected to open it on the home screen.
        var canvas = scene.Object("FuelCanvas", active: false);
        var (prices, quantities, buttons, _, _, _) = Shop(scene, canvas);
        SceneBuilder.Add<FuelPruchase>(canvas, new { getFuelAPI = Api + "get-all-fuels", fuel_price = prices, fuel_quantity = quantities, purchaseButtons = buttons });
        SceneBuilder.Add<New_CanvasManager>(scene.Object("CanvasManager"), new { FuelCanvas = canvas, LoadFuel = true });
        SceneBuilder.Add<HomeScreenInit>(scene.Object("HomeScreenInit"));
        scene.Wake();
        WaitFor(() => buttons[0].gameObject.activeSelf);
        // Fuel texts have no space between number and unit.
        Assert.Equal(("5Gems", "1Fuel"), (Text("Price0"), Text("Quantity0")));

        // No confirmation panel here: the buy button spends 5 gems for 1 fuel directly, leaving 0
        // gems and 1 fuel.
        Click("Buy0");
        WaitFor(() => Text("Fuel") == "1");
        Assert.Equal(("0", "Fuel added in returns of gems."), (Text("Gems"), Text("MessageText")));
        AssertBalances(p, 0, 500, 1);

        // The message is closed before the second buy, which with 0 gems must be refused.
        Click("CloseMessageButton");
        Click("Buy0");
        WaitFor(() => !GearShown);
        Assert.Equal("Max fuel reached or you don't have enough gems.", Text("MessageText"));
        AssertBalances(p, 0, 500, 1);
    }

    [Fact]
    public void RaceOverButtonSpendsOneRaceOfFuel()
    {
        var p = LogIn();
        var scene = new SceneBuilder();
        var raceOver = scene.Object("RaceOverCanvas");
        // FuelDeduct runs when HomeButton is clicked.
        FirstScreen.Button(scene, raceOver, "HomeButton", SceneBuilder.Add<GameOver>(raceOver).FuelDeduct);
        scene.Wake();

        Click("HomeButton");
        // Both the local data holder and the server go from 5 fuel to 4.
        WaitFor(() => GameDataManager.instance.DataHolder.data.fuel_left == 4);
        AssertBalances(p, 0, 500, 4);
    }
}
