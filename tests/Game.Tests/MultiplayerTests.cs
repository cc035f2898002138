/*
 * Tests the multiplayer lobby flow and in-race networking, with extra NetworkManagers in this
 * process acting as other players. Log lines are collected through Application.logMessageReceived,
 * so tests can wait for a specific message. Dispose unhooks the handler and resets batch mode and
 * the payload file variable before the inherited Dispose runs. Host and Join go through Unity
 * Relay allocations and join codes. In batch mode, pressing Next in the scene hosts a match; with
 * a payload file set, the scene starts a dedicated server instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using GameBackend;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The "Multiplayer" scene (the example's), with the other players' network managers in this process as on their machines.</summary>
public class MultiplayerTests : RaceLevel, IDisposable
{
    readonly List<string> log = new List<string>();
    readonly Application.LogCallback listen;

    public MultiplayerTests()
    {
        // The delegate is kept in a field so the same instance can be removed in Dispose.
        listen = (text, _, _) => log.Add(text);
        Application.logMessageReceived += listen;
    }

    void IDisposable.Dispose()
    {
        // Undoes this class's global changes so later tests start with no log handler, no batch
        // mode and no payload file.
        Application.logMessageReceived -= listen;
        Application.isBatchMode = false;
        Environment.SetEnvironmentVariable("MATCHMAKER_PAYLOAD_FILE", null);
        Dispose();
    }

    static string PlayersReady => Object.FindObjectOfType<LobbyManager>().playersReadyText.text;

    static void Multiplayer()
    {
        MultiplayerScene.Build();
        Engine.Step();
    }

    /// <summary>
    /// Each peer gets its own transport, which Host and Join configure for relay.
    /// </summary>
    static NetworkManager Peer(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<UnityTransport>();
        return go.AddComponent<NetworkManager>();
    }

    /// <summary>Another player hosts: a relay allocation, its transport on it, the host started; returns the join code.</summary>
    static string Host(NetworkManager peer)
    {
        // Relay calls need initialized services and a signed-in player, so these blocking waits
        // come first.
        UnityServices.InitializeAsync().Wait();
        AuthenticationService.Instance.SignInAnonymouslyAsync().Wait();
        // The allocation takes up to three connecting players, four counting the host.
        var allocation = RelayService.Instance.CreateAllocationAsync(3).Result;
        peer.GetComponent<UnityTransport>().SetRelayServerData(allocation.RelayServer.IpV4, (ushort)allocation.RelayServer.Port, allocation.AllocationIdBytes, allocation.Key, allocation.ConnectionData);
        Assert.True(peer.StartHost());
        // The join code is fetched for the allocation after the host has started on it.
        return RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId).Result;
    }

    static void Join(NetworkManager peer, string code)
    {
        var join = RelayService.Instance.JoinAllocationAsync(code).Result;
        // A joining client also passes the host's connection data, which the host side does not
        // use.
        peer.GetComponent<UnityTransport>().SetRelayServerData(join.RelayServer.IpV4, (ushort)join.RelayServer.Port, join.AllocationIdBytes, join.Key, join.ConnectionData, join.HostConnectionData);
        peer.StartClient();
    }

    [Fact]
    public void TheChosenModeIsStoredAndNextConnectsAndFindsNoLobby()
    {
        var scene = new SceneBuilder();
        var home = scene.Object("Home");
        FirstScreen.Button(scene, home, "MultiplayerButton", SceneBuilder.Add<StartMPScene>(home).LoadNextScene);
        scene.Wake();
        // Registers a builder so the scene load started by the button builds the multiplayer
        // scene.
        Engine.SceneBuilders["Multiplayer"] = MultiplayerScene.Build;
        Click("MultiplayerButton");
        // Runs two frames at 60 per second so the new scene comes up.
        Engine.Run(2 / 60f);

        Click("TeamButton");
        Assert.Equal((int)MultiplayerMode.Team, PlayerPrefs.GetInt("SelectedMode"));
        Click("NextButton");
        Assert.Equal("Connecting...", Text("PlayersReadyText"));
        // With no lobby listed on the server, the client signs in but never starts networking.
        WaitFor(() => log.Contains("❌ No available lobbies to join from webhook."));
        Assert.True(AuthenticationService.Instance.IsSignedIn);
        Assert.False(NetworkManager.Singleton.IsListening);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AClientJoinsTheListedLobbysRelayCodeAndAnUnknownCodeFailsUncounted(bool known)
    {
        Multiplayer();
        var host = Peer("OtherPlayer");
        // An unknown code is listed as a lobby so the relay join fails.
        var lobby = new Lobby { JoinCode = known ? Host(host) : "NOCODE" };
        lock (GameServer.Store) GameServer.Store.Lobbies.Add(lobby);
        ulong seen = 0;
        // The first remote client gets id 1, since the host holds 0.
        host.OnClientConnectedCallback += id => seen = id;

        Click("NextButton");
        WaitFor(() => seen == 1 || log.Contains(" Relay Client Error: Join code not found: NOCODE"));
        // A known code is counted within ten seconds. An unknown one is given one second and stays
        // at zero joins.
        Assert.Equal(known, Engine.RunUntil(() => lobby.Joins == 1, known ? 10 : 1));
        Assert.Equal(known, NetworkManager.Singleton.IsClient);
    }

    [Fact]
    public void InBatchModeNextHostsAndRegistersTheCodeThenFourPlayersCountDownToTheRace()
    {
        // In batch mode, Next hosts and registers its join code instead of looking for a lobby.
        Application.isBatchMode = true;
        Multiplayer();
        Click("NextButton");
        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.Equal("Players Ready 1/4", PlayersReady);

        Join(Peer("Client1"), Matchmaker.GetJoinCode());
        Assert.Equal("Players Ready 2/4", PlayersReady);
        Join(Peer("Client2"), Matchmaker.GetJoinCode());
        Join(Peer("Client3"), Matchmaker.GetJoinCode());
        // The fourth player starts a ten-second countdown. After 9.9 s it shows 1 s, and 0.2 s
        // more passes 10 s and loads the race scene.
        Assert.Equal("Game starting in 10s", PlayersReady);
        Engine.Run(9.9f);
        Assert.Equal("Game starting in 1s", PlayersReady);
        Engine.Run(0.2f);
        Assert.Equal("MultiplayerRaceScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheDedicatedServerStartsFromThePayloadFileAndCountsAClientOnItsRelayUntilItLeaves()
    {
        string file = Path.GetTempFileName();
        File.WriteAllText(file, "{\"allocation\":{\"connectionInfo\":{\"ip\":\"127.0.0.1\",\"port\":7777,\"allocationIdBytes\":[1],\"key\":[2],\"connectionData\":[3,4],\"serverConnectionData\":[5]}}}");
        Environment.SetEnvironmentVariable("MATCHMAKER_PAYLOAD_FILE", file);
        Application.isBatchMode = true;
        Multiplayer();
        Assert.True(NetworkManager.Singleton.IsServer);
        Assert.False(NetworkManager.Singleton.IsClient);

        var client = Peer("Client");
        // The client's host connection data matches the payload's connectionData bytes, which lets
        // the server accept it.
        client.GetComponent<UnityTransport>().SetRelayServerData("127.0.0.1", 7777, new byte[] { 9 }, new byte[] { 8 }, new byte[] { 7 }, new byte[] { 3, 4 });
        client.StartClient();
        Assert.Equal("Players Ready 1/4", PlayersReady);
        // Destroying the client disconnects it, and the ready count drops back to zero.
        Object.Destroy(client.gameObject);
        Engine.Step();
        Assert.Equal("Players Ready 0/4", PlayersReady);
    }

    [Fact]
    public void StartMultiplayerHostsAndSpawnsTheLevelWhoseOwnedCarGetsTheSelectedMapsCamera()
    {
        // The selected map decides which camera prefab the owned car gets.
        PlayerPrefs.SetString("SelectedMap", "Desert");
        var scene = new SceneBuilder();
        // Camera prefabs start with camera and listener disabled, so the test can see the setup
        // enable them.
        AssetReferenceGameObject View(string name)
        {
            var camera = scene.Prefab(name);
            camera.AddComponent<Camera>().enabled = false;
            camera.AddComponent<AudioListener>().enabled = false;
            return new AssetReferenceGameObject(camera);
        }
        var level = scene.Prefab("MultiplayerLevel");
        level.AddComponent<NetworkObject>();
        SceneBuilder.Add<PlayerCameraSetup>(scene.Object("PlayerCar", level), new { cityCameraPrefab = View("CityCamera"), desertCameraPrefab = View("DesertCamera") });
        SceneBuilder.Add<NetworkManager>(SceneBuilder.Add<UnityTransport>(scene.Object("NetworkManager")).gameObject);
        SceneBuilder.Add<StartMultiplayer>(scene.Object("StartMultiplayer"), new { multiplayerLevelPrefab = new AssetReference(level) });
        scene.Wake();
        Engine.Run(0.1f);

        Assert.True(NetworkManager.Singleton.IsHost);
        Assert.True(Object.FindObjectOfType<NetworkObject>().IsSpawned);
        var camera = Object.FindObjectOfType<Camera>();
        Assert.Equal("DesertCamera(Clone)", camera.name);
        Assert.True(camera.enabled && camera.GetComponent<AudioListener>().enabled);
        Assert.Equal("PlayerCar", camera.transform.parent.name);
        // The spawned camera sits at this offset under the player car.
        Assert.Equal(new Vector3(0, 5, -10), camera.transform.localPosition);
    }

    [Fact]
    public void ANetworkGameOverStopsTheOwnersLaneInput()
    {
        var car = StartRace();
        SceneBuilder.Add<GameManagerNetwork>(new GameObject("GameManagerNetwork")).isGameOver = true;
        Input.PressKey(KeyCode.UpArrow);
        Engine.Step();
        Input.ReleaseKey(KeyCode.UpArrow);
        Engine.Run(2f);
        // The car stays in lane 1 while the network game is over, checked to one decimal place.
        Assert.Equal(Lanes[1], car.transform.position.y, 1);

        GameManager.instance = null; // a scene without the single-player manager: its lane button still works
        GameManagerNetwork.instance.isGameOver = false;
        SceneBuilder.Find<CarInputUp>("UpButton").OnPointerDown(new PointerEventData());
        // With the game running again, the lane button moves the car to lane 2.
        Assert.Equal(2, car.carlane);
    }

    [Fact]
    public void ARemoteClientsSpaceUsesThePowerUpOfItsOwnCarOnTheServer()
    {
        var host = StartRace("Nitro Boost");
        var client = Object.Instantiate(host.gameObject).GetComponent<PlayerCar>(); // the client's car as the server holds it
        Engine.Step();
        // The pickup is given to the client's car, not the host's.
        Engine.Send(GameObject.Find("PickupBox"), "OnTriggerEnter2D", client.GetComponent<BoxCollider2D>());
        // The client's space press arrives as this RPC on the server's copy of its car, whose Update never saw the key.
        typeof(PlayerCar).GetMethod("UsePowerUpServerRpc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(client, null);
        Assert.True(client.transform.Find("Nitro").gameObject.activeSelf);
        // Only the client's car shows Nitro, so the RPC used that car's own power-up.
        Assert.False(host.transform.Find("Nitro").gameObject.activeSelf);
    }
}
