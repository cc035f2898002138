/*
 * Drives the login screen with clicks and engine steps, and checks the wallet login end to end:
 * the player created in the server store, the PlayerPrefs values and which canvases show.
 * GoogleLogin builds the first screen, opens the wallet canvas, subscribes to OnLoggedIn, clicks
 * Google and then waits until the wallet canvas hides and Loaded is 1. The tests share
 * GameServer.Store, read under its lock. Engine.Reset with PlayerPrefs deleted stands for another
 * device, and with PlayerPrefs reloaded for a restart.
 */
using System.Linq;
using GameBackend;
using UnityEngine;
using Xunit;

public class WalletTests : EngineTest
{
    /// <summary>
    /// The true argument includes inactive objects, so hidden canvases are found too; First throws
    /// if no name matches.
    /// </summary>
    static GameObject Canvas(string name) => Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;

    static Player OnlyPlayer()
    {
        // Single throws unless exactly one player exists, so every caller also checks that no
        // duplicate player was created.
        lock (GameServer.Store) return GameServer.Store.Players.Values.Single();
    }

    /// <summary>The first screen, its wallet canvas opened from the login canvas and Google chosen; returns the address raised.</summary>
    static string GoogleLogin()
    {
        string raised = null;
        FirstScreen.Build();
        Engine.Step();
        Click("WalletButton");
        // This second step gives the opened wallet canvas its first frame; the failed-connect test
        // shows Google login failing when the click comes before it.
        Engine.Step();
        // The listener is added before the click so the address raised by the login is captured.
        SceneBuilder.Find<WalletConnection>("WalletCanvas").OnLoggedIn.AddListener(a => raised = a);
        Click("GoogleButton");
        WaitFor(() => !Canvas("WalletCanvas").activeSelf && PlayerPrefs.GetInt("Loaded") == 1);
        return raised;
    }

    [Fact]
    public void GoogleLoginCreatesThePlayerOnceAndFillsTheGame()
    {
        string address = GoogleLogin();

        var player = OnlyPlayer();
        Assert.Equal(address, player.Wallet);
        Assert.Equal(address, PlayerPrefs.GetString("WalletAddress"));
        Assert.Equal(player.Id, PlayerPrefs.GetString("UserId"));
        Assert.Equal(player.ProgressId, PlayerPrefs.GetString("UserProgressId"));
        Assert.Equal(player.Username, PlayerPrefs.GetString("UserName"));
        Assert.Same(player, GameServer.Store.ByToken(PlayerPrefs.GetString("Token")));
        Assert.True(GameDataManager.instance.DataHolder.data.has_wallet_address_added);
        Assert.Equal(player.Username, GameDataManager.instance.DataHolder.data.username);
        Assert.False(Canvas("LoginCanvas").activeSelf);
        Assert.False(Canvas("GearLoading").activeSelf);
        // The tutorial panel is checked only after 1.1 seconds of engine time have run.
        Engine.Run(1.1f);
        Assert.True(Canvas("TutorialPanel").activeSelf);

        // The same Google account on another device: the same player, found by its address.
        Engine.Reset();
        // With PlayerPrefs deleted, no stored token or id remains, so the server has only the
        // wallet address to find the player by.
        PlayerPrefs.DeleteAll();
        Assert.Equal(address, GoogleLogin());
        Assert.Same(player, OnlyPlayer());
        Assert.Equal(player.Id, PlayerPrefs.GetString("UserId"));
    }

    [Fact]
    public void AFailedConnectShowsTheErrorAndLogsNobodyIn()
    {
        FirstScreen.Build();
        Engine.Step();
        Click("WalletButton");
        Click("GoogleButton"); // before the wallet canvas's first frame: Thirdweb is not initialized yet

        WaitFor(() => Text("WalletStatus") != "");
        Assert.Equal("Google Login failed. Please try again.", Text("WalletStatus"));
        Assert.False(Canvas("GearLoading").activeSelf);
        Assert.Empty(GameServer.Store.Players);
        Assert.Equal(0, PlayerPrefs.GetInt("Loaded"));

        // The wallet connects but the server can't be reached: the same error, no tutorial, the canvas stays.
        System.Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:1");
        // Clearing the status makes the next wait see a new message rather than the first one.
        SceneBuilder.Find<TMPro.TMP_Text>("WalletStatus").text = "";
        // This time the canvas gets its first frame before the click, so the wallet itself
        // connects.
        Engine.Step();
        Click("GoogleButton");
        WaitFor(() => Text("WalletStatus") != "");
        Assert.Equal("Google Login failed. Please try again.", Text("WalletStatus"));
        Engine.Run(1.1f);
        Assert.True(Canvas("WalletCanvas").activeSelf && !Canvas("TutorialPanel").activeSelf && !Canvas("GearLoading").activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Loaded"));
    }

    [Fact]
    public void WalletCanvasShowsWhileThePlayerHasNoWallet()
    {
        var player = LogIn();
        var auth = SceneBuilder.Find<AuthenticationManager>("AuthenticationManager");
        auth.WalletCanvasUpdate();
        Assert.True(Canvas("WalletCanvas").activeSelf);

        // The wallet is set straight in the store, so only a fresh player fetch can bring it to
        // the client.
        lock (GameServer.Store) player.Wallet = "0x00000000000000000000000000000000000000aa";
        GameDataManager.instance.PlayerDataUpdate();
        WaitFor(() => GameDataManager.instance.DataHolder.data.has_wallet_address_added);
        auth.WalletCanvasUpdate();
        Assert.False(Canvas("WalletCanvas").activeSelf);
    }

    [Fact]
    public void ARestartRestoresTheWalletSessionAndItsCars()
    {
        GoogleLogin();
        var player = OnlyPlayer();
        // The car is added on the server after login, so it can reach the client only through the
        // restored session's load.
        lock (GameServer.Store) player.Cars.Add(new GameBackend.Car { id = "7", name = "Scout", car_uid = "car-scout" });

        Engine.Reset();
        // Reload keeps the saved values, unlike DeleteAll, so the restart can reuse the stored
        // token.
        PlayerPrefs.Reload();
        FirstScreen.Build();
        var game = GameDataManager.instance;
        WaitFor(() => game.Loaded && game.DataHolder.data.user_id == player.UserId);

        Assert.Equal("car-scout", game.nftCars.user_owned_cars.Single().car_uid);
        Assert.Equal(player.Wallet, game.DataHolder.data.wallet_address);
        Assert.False(Canvas("LoginCanvas").activeSelf);
    }
}
