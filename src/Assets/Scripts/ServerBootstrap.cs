/*
 * Starts a dedicated Netcode server when the build runs in batch mode. It initializes Unity
 * Services, signs in anonymously and reads the matchmaker payload, either from a file named by an
 * environment variable or from a command-line argument. It then gives the allocation's relay
 * connection details to UnityTransport before calling StartServer. Any failing check logs and
 * returns, and exceptions from the awaited calls are caught in one place.
 */
using UnityEngine;
using Unity.Services.Authentication;
using Unity.Services.Core;
using System;

public class ServerBootstrap : MonoBehaviour
{
    private async void Start()
    {
        // Outside batch mode, such as in the editor, the component does nothing.
        if (!Application.isBatchMode)
        {
            Debug.Log("❌ Not running in headless mode — skipping ServerBootstrap.");
            return;
        }

        Debug.Log("🖥️ Headless Server Starting...");

        try
        {
            await UnityServices.InitializeAsync();
            // Sign-in must come after InitializeAsync, because the authentication service depends
            // on initialized services.
            await AuthenticationService.Instance.SignInAnonymouslyAsync();

            Debug.Log("✅ Unity Services initialized and authenticated.");

            string payloadJson = GetMatchmakerPayloadJson();
            if (string.IsNullOrEmpty(payloadJson))
            {
                Debug.LogError("❌ No matchmaker payload found.");
                return;
            }

            MatchmakerPayload payload = JsonUtility.FromJson<MatchmakerPayload>(payloadJson);
            if (payload == null || payload.allocation == null)
            {
                Debug.LogError("❌ Payload structure invalid or missing allocation.");
                return;
            }

            ConnectionInfo connectionInfo = payload.allocation.connectionInfo;

            Debug.Log("✅ Matchmaker payload received.");

            var transport = Unity.Netcode.NetworkManager.Singleton.GetComponent<Unity.Netcode.Transports.UTP.UnityTransport>();
            var relayData = new Unity.Networking.Transport.Relay.RelayServerData(
                connectionInfo.ip,
                (ushort)connectionInfo.port,
                connectionInfo.allocationIdBytes,
                connectionInfo.key,
                connectionInfo.connectionData,
                connectionInfo.serverConnectionData,
                true // isSecure
            );

            // The relay data is set before StartServer, so the server starts on this relay
            // allocation.
            transport.SetRelayServerData(relayData);
            Unity.Netcode.NetworkManager.Singleton.StartServer();

            Debug.Log("✅ Dedicated server started and waiting for clients.");
        }
        catch (Exception e)
        {
            Debug.LogError("❌ Server bootstrap failed: " + e.Message);
        }
    }

    private string GetMatchmakerPayloadJson()
    {
        // Preferred: file path
        string payloadFilePath = Environment.GetEnvironmentVariable("MATCHMAKER_PAYLOAD_FILE");
        // The file path is tried first; a variable that names a missing file falls through to the
        // command line.
        if (!string.IsNullOrEmpty(payloadFilePath) && System.IO.File.Exists(payloadFilePath))
        {
            return System.IO.File.ReadAllText(payloadFilePath);
        }

        // Optional: support passing payload in command-line (fallback, small payloads only)
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length; i++)
        {
            // The payload must be the argument right after -matchmakerPayload; the flag given as
            // the last argument is ignored.
            if (args[i] == "-matchmakerPayload" && i + 1 < args.Length)
            {
                return args[i + 1];
            }
        }

        Debug.LogWarning("⚠️ Matchmaker payload not found in environment or args.");
        return null;
    }
}
