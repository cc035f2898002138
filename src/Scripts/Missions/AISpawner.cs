/*
 * Spawns one AI opponent. Start asks SpawnManager for the Addressables reference of carName,
 * LoadPrefab loads it asynchronously and instantiates it at spawnPoint, and AssignStats then
 * copies this spawner's behaviour settings and the stat row for carName and Aicarlevel onto the
 * new car. Nothing is applied to the car until the load finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class AISpawner : MonoBehaviour
{
    public GameObject AICar;
    [SerializeField]
    private Transform spawnPoint;
    public string AiName;
    public CarLevel Aicarlevel;
    public CarName carName;
    public float powerUseProbablity;
    public float LaneswitchProbabilty;
    public float RocketDodgeProbabilty;
    public float BombDodgeProbabilty;
    public float OilDodgeProbabilty;
    public float NpcDodgeProbabilty;
    public float Ai_PlayerDodgeProbabilty;

    [SerializeField]
    private int laneSpawnNumber;
    [SerializeField]
    private AssetReference NPC = null;
    [SerializeField]
    private GameObject LoadedCar = null;


    private IEnumerator LoadPrefab(AssetReference asset)
    {
        AsyncOperationHandle<GameObject> loadOp = Addressables.LoadAssetAsync<GameObject>(asset);

        // Yielding the handle suspends the coroutine until Addressables finishes loading.
        yield return loadOp;
        if (loadOp.Status == AsyncOperationStatus.Succeeded)
        {
            LoadedCar = Instantiate(loadOp.Result, spawnPoint.position, Quaternion.identity);

            // Values set here are in place before the new car's Start methods run, though its
            // Awake and OnEnable have already run during Instantiate.
            AssignStats();
        }
        else
        {
            // On failure no car is spawned and AssignStats is skipped.
            Debug.LogError("Failed to load Prefab: " + NPC.SubObjectName);
        }
    }

    private void AssignStats()
    {
        AICar aICar = LoadedCar.GetComponent<AICar>();
        // The lane index goes into the field named randomNumber on AICar.
        aICar.randomNumber = laneSpawnNumber;
        aICar.AiProfileName = AiName;
        aICar.LaneswitchProbabilty = LaneswitchProbabilty;
        aICar.RocketDodgeProbabilty = RocketDodgeProbabilty;
        aICar.BombDodgeProbabilty = BombDodgeProbabilty;
        aICar.OilDodgeProbabilty = OilDodgeProbabilty;
        aICar.NpcDodgeProbabilty = NpcDodgeProbabilty;
        aICar.Ai_PlayerDodgeProbabilty = Ai_PlayerDodgeProbabilty;
        aICar.powerUseProbablity = powerUseProbablity;

        CarStats carStats = LoadedCar.GetComponent<CarStats>();

        // Base stats come from SpawnManager by car name and level, overwriting whatever the
        // prefab's CarStats held.
        Carstat carstat = SpawnManager.Instance.GetCarStat(this.carName, this.Aicarlevel);

        carStats.maxHealth = carstat.maxHealth;
        carStats.topSpeed = carstat.topSpeed;
        carStats.accleration = carstat.accleration;
        carStats.acclerationTime = carstat.acclerationTime;
        carStats.DeacclerationTime = carstat.DeacclerationTime;
        carStats.handling = carstat.handling;
        carStats.nitro = carstat.nitro;
        carStats.ObstacleDodgeProbability = carstat.ObstacleDodgeProbability;
        carStats.PowerUseProbability = carstat.PowerUseProbability;
    }

    // Start is called before the first frame update
    void Start()
    {
        NPC = SpawnManager.Instance.GetAddressableAi(carName);

        GameManager gameManager = new GameManager();

        if(gameManager == null)
        {
            gameManager = GameManager.instance;
        }

        if (gameManager == null)
        {
            gameManager = FindAnyObjectByType<GameManager>();
        }
        StartCoroutine(LoadPrefab(NPC));
    }
}
