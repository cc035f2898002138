/*
 * Tracks players joining a relay session and starts the race once the lobby fills.
 * JoinOrCreateLobby shows the lobby panel and hands the connection over to RelayConnectorModern.
 * On the server, connect and disconnect callbacks adjust a server-written player count and push it
 * to every client's label through a client RPC. Reaching maxPlayers starts a one-time countdown,
 * which then loads the race scene for everyone through Netcode's scene manager.
 */
using UnityEngine;
using Unity.Netcode;
using TMPro;
using System.Collections;
using Unity.Services.Core;
using Unity.Services.Authentication;
using Unity.Services.Matchmaker;
using Unity.Services.Matchmaker.Models;

public class LobbyManager : NetworkBehaviour
{
    public static LobbyManager Instance;

    [Header("Settings")]
    public int maxPlayers = 4;
    public float countdownTime = 10f;

    [Header("UI")]
    public TMP_Text playersReadyText;
    public GameObject lobbyPanel;

    /// <summary>
    /// Only the server may write the count; clients can read it, but their label is updated through
    /// the RPC instead.
    /// </summary>
    private NetworkVariable<int> playerCount = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    private bool countdownStarted = false;

    void Awake()
    {
        Debug.Log("[LobbyManager] Awake called.");
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Called from JoinLobbyButton
    public void JoinOrCreateLobby()
    {
        // ✅ Ensure lobby UI is active
        if (lobbyPanel == null) { Debug.LogError("lobbyPanel is NULL."); } else { Debug.Log($" lobbyPanel is valid. Name: {lobbyPanel.name}, ActiveSelf: {lobbyPanel.activeSelf}"); lobbyPanel.SetActive(true); }

        // ✅ Safety check for text
        if (playersReadyText == null) { Debug.LogError(" playersReadyText is NULL."); }
        else
        {
            Debug.Log("playersReadyText is valid. Text: " + playersReadyText.text);
            playersReadyText.text = "Connecting...";
        }

        RelayConnectorModern.Instance.Connect();
    }

    private void OnEnable()
    {
        NetworkManager.OnClientConnectedCallback += OnClientConnected;
        NetworkManager.OnClientDisconnectCallback += OnClientDisconnected;
    }

    private void OnDisable()
    {
        NetworkManager.OnClientConnectedCallback -= OnClientConnected;
        NetworkManager.OnClientDisconnectCallback -= OnClientDisconnected;
    }

    private void OnClientConnected(ulong clientId)
    {
        Debug.Log($"[Relay][Server] Client connected: {clientId}");

        if (IsServer)
        {
            playerCount.Value++;
            Debug.Log($"[Relay][Server] Player count: {playerCount.Value}/{maxPlayers}");

            UpdatePlayersReadyClientRpc(playerCount.Value);

            // countdownStarted is never cleared in this class, so the countdown starts at most
            // once, even if the count drops and climbs back to maxPlayers.
            if (playerCount.Value >= maxPlayers && !countdownStarted)
            {
                StartCoroutine(StartCountdown());
                countdownStarted = true;
            }
        }
    }

    private void OnClientDisconnected(ulong clientId)
    {
        if (IsServer)
        {
            // A disconnect lowers the count but does not stop a countdown that is already running.
            playerCount.Value--;
            UpdatePlayersReadyClientRpc(playerCount.Value);
        }
    }

    [ClientRpc]
    void UpdatePlayersReadyClientRpc(int count)
    {
        playersReadyText.text = $"Players Ready {count}/{maxPlayers}";
    }

    IEnumerator StartCountdown()
    {
        // With countdownTime 10 the label shows 10 down to 1, one second apart, and the scene
        // loads after about ten seconds; this label text changes only on the server's UI.
        float timer = countdownTime;
        while (timer > 0)
        {
            playersReadyText.text = $"Game starting in {timer:F0}s";
            yield return new WaitForSeconds(1f);
            timer--;
        }

        // Loading through the network scene manager in Single mode replaces the current scene on
        // the server and on the connected clients together.
        NetworkManager.Singleton.SceneManager.LoadScene("MultiplayerRaceScene", UnityEngine.SceneManagement.LoadSceneMode.Single);
    }
}
