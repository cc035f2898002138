/*
 * Starts a Netcode host when no session is running, then loads a level prefab from Addressables,
 * instantiates it and spawns it as a network object. A missing NetworkManager stops everything
 * before any loading. An already running client or server skips StartHost and goes straight to
 * loading the level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using Unity.Netcode;
using UnityEngine.ResourceManagement.AsyncOperations;

public class StartMultiplayer : MonoBehaviour
{
    [SerializeField] private AssetReference multiplayerLevelPrefab; // Addressable Level Prefab

    private void Start()
    {
        Debug.Log("Starting Multiplayer Mode...");

        // Start Netcode Host if not already running
        if (NetworkManager.Singleton != null && (NetworkManager.Singleton.IsClient || NetworkManager.Singleton.IsServer))
        {
            Debug.Log("Multiplayer session already running.");
        }
        else if (NetworkManager.Singleton == null)
        {
            Debug.LogError("No NetworkManager in the scene: multiplayer cannot start.");
            return;
        }
        else
        {
            NetworkManager.Singleton.StartHost();
        }

        LoadMultiplayerLevel();
    }

    private void LoadMultiplayerLevel()
    {
        Debug.Log("Loading Multiplayer Level from Addressables...");

        AsyncOperationHandle<GameObject> handle = multiplayerLevelPrefab.LoadAssetAsync<GameObject>();
        handle.Completed += handle =>
        {
            if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                var level = Instantiate(handle.Result);
                // Spawn needs a NetworkObject on the prefab root and replicates the level to
                // connected clients.
                level.GetComponent<NetworkObject>().Spawn();
                Debug.Log("Multiplayer Level Loaded Successfully.");
            }
            else
            {
                Debug.LogError("Failed to Load Multiplayer Level.");
            }
        };
    }
}
