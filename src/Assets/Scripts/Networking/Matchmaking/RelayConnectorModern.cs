/*
 * Connects this process to a Unity Relay session, as host when running in batch mode and as client
 * otherwise. Connect first initializes Unity Services and signs in anonymously if needed. The host
 * creates an allocation, registers its join code with Matchmaker and starts hosting over the
 * relay. A client fetches a join code from a lobby backend, joins that allocation, starts the
 * client and then tells the backend it joined.
 */
using System.Collections;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using Unity.Services.Authentication;
using Unity.Services.Core;
using Unity.Services.Relay;
using Unity.Services.Relay.Models;
using UnityEngine;
using UnityEngine.Networking;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class RelayConnectorModern : MonoBehaviour
{
    public static RelayConnectorModern Instance;

    void Awake()
    {
        if (Instance == null) { Instance = this; }
        else { Destroy(gameObject); }
    }

    /// <summary>
    /// This is async void, so callers cannot await it or observe its exceptions; only
    /// RelayServiceException is caught, in the two start methods.
    /// </summary>
    public async void Connect()
    {
        await InitializeUnityServices();

        if (Application.isBatchMode)
        {
            Debug.Log(" Running as dedicated server. Creating Relay allocation...");
            await StartHostWithRelay();
        }
        else
        {
            Debug.Log(" Running as client. Attempting to join Relay lobby...");
            await StartClientWithRelay();
        }
    }


    private async Task<string> FetchJoinCodeFromBackend()
    {
        string apiUrl = "https://lobby-backend.example/api/public/v0/fetch-available-lobby";

        using UnityWebRequest request = UnityWebRequest.Get(apiUrl);
        var operation = request.SendWebRequest();

        // Polls the request each frame with Task.Yield until it finishes, instead of using a
        // coroutine.
        while (!operation.isDone)
            await Task.Yield();

        if (request.result == UnityWebRequest.Result.Success)
        {
            // Expects a JSON object with data.lobbies as an array. A missing path or an empty
            // array returns null, and only the first lobby's join_code is used.
            var lobbies = JObject.Parse(request.downloadHandler.text)["data"]?["lobbies"] as JArray;
            if (lobbies == null || lobbies.Count == 0)
            {
                return null;
            }
            string joinCode = (string)lobbies[0]["join_code"];
            Debug.Log("✅ Fetched join code from backend: " + joinCode);
            return joinCode;
        }
        else
        {
            Debug.LogError("❌ Failed to fetch join code from backend: " + request.error);
            return null;
        }
    }

    private IEnumerator ConfirmClientJoiningLobby(string joinCode)
    {
        string apiUrl = $"https://lobby-backend.example/api/public/v0/join-available-lobby/{joinCode}";

        using UnityWebRequest request = UnityWebRequest.PostWwwForm(apiUrl, "");
        request.downloadHandler = new DownloadHandlerBuffer();

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("✅ Client joined lobby (notified backend)");
        }
        else
        {
            Debug.LogError("❌ Failed to notify backend of lobby join: " + request.error);
        }
    }


    private async Task InitializeUnityServices()
    {
        // Initialization and sign-in are skipped when already done, so repeated Connect calls
        // reuse the existing session.
        if (Unity.Services.Core.UnityServices.State != ServicesInitializationState.Initialized)
            await Unity.Services.Core.UnityServices.InitializeAsync();

        if (!Unity.Services.Authentication.AuthenticationService.Instance.IsSignedIn)
            await Unity.Services.Authentication.AuthenticationService.Instance.SignInAnonymouslyAsync();
    }

    private async Task StartHostWithRelay()
    {
        try
        {
            // The type is fully qualified because MatchmakerPayload also declares a global
            // Allocation type. The argument 3 is the number of peers besides the host, which gives
            // four players, the same as LobbyManager's default maxPlayers.
            Unity.Services.Relay.Models.Allocation allocation = await Unity.Services.Relay.RelayService.Instance.CreateAllocationAsync(3);
            string joinCode = await Unity.Services.Relay.RelayService.Instance.GetJoinCodeAsync(allocation.AllocationId);

            Debug.Log(" Relay Host Join Code: " + joinCode);
            Matchmaker.RegisterHost(joinCode);

            var transport =
                NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>();
            // Relay data is set on the transport before StartHost, so the host runs through the
            // allocated relay server.
            transport.SetRelayServerData(
                allocation.RelayServer.IpV4,
                (ushort)allocation.RelayServer.Port,
                allocation.AllocationIdBytes,
                allocation.Key,
                allocation.ConnectionData);

            NetworkManager.Singleton.StartHost();
        }
        catch (RelayServiceException e)
        {
            Debug.LogError(" Relay Host Error: " + e.Message);
        }
    }

    private async Task StartClientWithRelay()
    {
        try
        {
            string joinCode = await FetchJoinCodeFromBackend();

            // A null join code, from a failed request or an empty lobby list, ends the attempt
            // without starting a client.
            if (string.IsNullOrEmpty(joinCode))
            {
                Debug.LogError("❌ No available lobbies to join from webhook.");
                return;
            }
            JoinAllocation join = await Unity.Services.Relay.RelayService.Instance.JoinAllocationAsync(joinCode);

            var transport =
                NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>();

            // With isSecure false the transport connects to the relay without DTLS.
            bool isSecure = false;
            transport.SetRelayServerData(
                join.RelayServer.IpV4,
                (ushort)join.RelayServer.Port,
                join.AllocationIdBytes,
                join.Key,
                join.ConnectionData,
                join.HostConnectionData,
                isSecure);

            NetworkManager.Singleton.StartClient();
            Debug.Log(" Client joined Relay lobby: " + joinCode);
            // The backend is notified once StartClient returns, without waiting for the connection
            // to complete.
            StartCoroutine(ConfirmClientJoiningLobby(joinCode));
        }
        catch (RelayServiceException e)
        {
            Debug.LogError(" Relay Client Error: " + e.Message);
        }
    }

}
