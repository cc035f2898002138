using System.Collections;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

// The level's manager, on the object tagged "GameManager" that also holds the Countdown, the RankManager and the music's AudioSource.
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public bool isGameOver;
    public GameObject gameOverPanel;
    [SerializeField] private Transform playerSpawnPoint;

    private Countdown countdown;
    private PlayerCar playerCar;

    private void Awake()
    {
        instance = this;
        countdown = GetComponent<Countdown>();
    }

    // The car chosen in the garage joins the race in a host session (PlayerCar is a NetworkBehaviour), then the countdown starts.
    private IEnumerator Start()
    {
        if (!NetworkManager.Singleton.IsListening)
        {
            NetworkManager.Singleton.StartHost();
        }
        AsyncOperationHandle<GameObject> loadOp = Addressables.LoadAssetAsync<GameObject>(New_CanvasManager.instance.GetSelectedPlayerCar());
        yield return loadOp;
        GameObject car = Instantiate(loadOp.Result, playerSpawnPoint.position, Quaternion.identity);
        car.GetComponent<NetworkObject>().Spawn(true);
        playerCar = car.GetComponent<PlayerCar>();
        countdown.BeginCountdown();
    }

    // Once the countdown is over the car drives itself; the player changes lanes.
    private void Update()
    {
        if (countdown.isCountDownComplete && playerCar != null)
        {
            playerCar.AutoCarMovement();
        }
    }

    // Called when the player's car is wrecked: the race is over and the game-over view (restart / home) shows.
    public void DisplayGameOver()
    {
        isGameOver = true;
        gameOverPanel.SetActive(true);
    }
}
