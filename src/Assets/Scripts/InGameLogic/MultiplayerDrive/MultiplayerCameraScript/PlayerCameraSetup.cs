using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;

/// <summary>
/// Gives each locally owned player a camera chosen by the map name saved in PlayerPrefs.
/// </summary>
public class PlayerCameraSetup : NetworkBehaviour
{
    public AssetReferenceGameObject cityCameraPrefab; // Camera for City Map
    public AssetReferenceGameObject desertCameraPrefab; // Camera for Desert Map

    private GameObject spawnedCamera;
    private string selectedMap;

    public override void OnNetworkSpawn()
    {
        // Only the owner loads a camera, so each machine gets one camera and one audio listener,
        // for its own player.
        if (IsOwner)
        {
            // Determine the selected map based on the game session
            selectedMap = GetCurrentMap();
            LoadCameraForMap(selectedMap);
        }
    }

    // Get the current map (for simplicity, use a static variable, or it can come from game manager)
    private string GetCurrentMap()
    {
        // Check game session or some global state to determine the selected map
        return PlayerPrefs.GetString("SelectedMap", "City"); // Default to "City"
    }

    // Load the appropriate camera based on the map
    private void LoadCameraForMap(string mapName)
    {
        AssetReferenceGameObject cameraPrefab = null;

        // Set camera prefab based on map name
        switch (mapName)
        {
            // Map names match exactly and case-sensitively; any other value logs an error and
            // falls back to the city camera.
            case "City":
                cameraPrefab = cityCameraPrefab;
                break;
            case "Desert":
                cameraPrefab = desertCameraPrefab;
                break;
            default:
                Debug.LogError("Invalid map name! Loading default City Camera.");
                cameraPrefab = cityCameraPrefab; // Default fallback
                break;
        }

        // Load and instantiate the camera prefab asynchronously using Addressables
        if (cameraPrefab != null)
        {
            // The camera exists only once the callback runs, at least a frame after spawn, so
            // spawnedCamera stays null until then.
            Addressables.InstantiateAsync(cameraPrefab).Completed += OnCameraLoaded;
        }
    }

    // Callback when the camera prefab has been loaded
    private void OnCameraLoaded(UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationHandle<GameObject> handle)
    {
        // On success the camera sits 5 units up and 10 units behind the player, in the player's
        // local space.
        if (handle.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
        {
            // Get the camera GameObject from the loaded prefab
            spawnedCamera = handle.Result;

            // Enable camera and audio listener
            spawnedCamera.GetComponent<Camera>().enabled = true;
            spawnedCamera.GetComponent<AudioListener>().enabled = true;

            // Parent the camera to the player GameObject
            spawnedCamera.transform.SetParent(transform);

            // Position the camera (adjust as needed)
            spawnedCamera.transform.localPosition = new Vector3(0, 5, -10);
        }
        else
        {
            Debug.LogError("Failed to load the map-specific camera!");
        }
    }

    // Release the Addressables instance of the camera with the player
    public override void OnDestroy()
    {
        // Instances made with InstantiateAsync are released through Addressables, not Destroy, so
        // the loaded asset's reference count drops.
        if (spawnedCamera != null) Addressables.ReleaseInstance(spawnedCamera);
        base.OnDestroy();
    }
}
