using System;
using System.IO;
using GameBackend;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The engine, player prefs and server store are static, so engine tests never run in parallel.
/// </summary>
[CollectionDefinition("Engine", DisableParallelization = true)]
public class EngineCollection
{
}

/// <summary>
/// Each test starts from an empty engine, empty player prefs in a folder of its own and an empty store
/// in the game server stand-in, which runs in-process on a free loopback port.
/// </summary>
[Collection("Engine")]
public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        // A fresh folder per test keeps saved prefs from leaking between tests. It is set before
        // PlayerPrefs.Reload reads it.
        Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Start());
        GameServer.Store = new Store();
        Engine.Reset();
        PlayerPrefs.Reload();
    }

    public void Dispose() => Engine.Reset();

    protected static void Type(string field, string text) => SceneBuilder.Find<TMP_InputField>(field).text = text;

    protected static void Click(string button) => SceneBuilder.Find<Button>(button).onClick.Invoke();

    protected static string Text(string name) => SceneBuilder.Find<TMP_Text>(name).text;

    /// <summary>
    /// RunUntil returns false when the condition is not met in time.
    /// </summary>
    protected static void WaitFor(Func<bool> condition) => Assert.True(Engine.RunUntil(condition), "timed out");

    /// <summary>A verified player on the server, logged in through the first screen's login canvas.</summary>
    protected static Player LogIn(string email = "racer@example.com", string password = "Secret#123", string username = "racer")
    {
        Player player;
        lock (GameServer.Store)
        {
            player = GameServer.Store.CreatePlayer(email, username, null);
            player.Verified = true;
            player.SetPassword(password);
        }
        FirstScreen.Build();
        // One step brings up the login canvas before typing.
        Engine.Step();
        Type("LoginEmail", email);
        Type("LoginPassword", password);
        Click("LoginButton");
        // An access token on the client marks the login reply as handled.
        WaitFor(() => !string.IsNullOrEmpty(GameDataManager.instance.DataHolder?.access_token));
        return player;
    }
}
