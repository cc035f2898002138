/*
 * Shows the player's owned cars in the garage UI, filling stat bars and text for the selected car.
 * OnEnable subscribes RefreshCanvas to GameDataManager's refresh event and builds the list from
 * SpawnManager right away. Start calls three GameDataManager loading methods, waits until
 * CarDataLoaded is true and rebuilds. Each rebuild clears CurrentCarList, copies SpawnManager's
 * cars into it, and draws either the selected car's stats or a blank, darkened display when the
 * list is empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerGarage : MonoBehaviour
{
   
    [SerializeField] private Car car;
    [SerializeField] Car[] OwnedCars;
    [SerializeField] List<Car> CurrentCarList = new List<Car>();

    [SerializeField] CarClass carClass;

    [Header("Garage Related")]

    int selectedCarNum = 0;
    int SelectedClassOption;
    CarStats carstat;

    [Header("Garage UI")]
    [SerializeField] Image G_CarImage;
    [SerializeField] Image G_topSpeed;
    [SerializeField] Image G_acceleration;
    [SerializeField] Image G_handeling;
    [SerializeField] Image G_durability;

    [SerializeField] TMPro.TextMeshProUGUI t_Speed;
    [SerializeField] TMPro.TextMeshProUGUI t_Acceleration;
    [SerializeField] TMPro.TextMeshProUGUI t_Durability;
    [SerializeField] TMPro.TextMeshProUGUI t_Handeling;


    /// <summary>
    /// Reference maxima for the fill bars: a stat equal to its maximum fills its bar completely.
    /// </summary>
    readonly float maxSpeed = 28.13f;
    readonly float maxAcceleration = 5f;
    readonly float maxDurability = 90f;
    readonly float maxHandling = 50f;

    SpawnManager spawnManager;
    bool initial;


    private void OnEnable()
    {
        // The handler is subscribed before the SpawnManager lookup, so it stays registered even
        // when the early return below skips Init; OnDisable removes it.
        GameDataManager.instance.OnRefreshUi += RefreshCanvas;

        spawnManager = SpawnManager.Instance;

        if (spawnManager == null)
        {
            // Falls back to a scene search when the singleton is not set yet. If neither finds
            // one, Init is skipped here, and the coroutine also stops on a null SpawnManager.
            spawnManager = FindAnyObjectByType<SpawnManager>();
            if (spawnManager == null)
            {
                return;
            }
        }

        Init(true);
    }

    void Start()
    {
        StartCoroutine(InitializeGarage());
    }

    IEnumerator InitializeGarage()
    {
        // Call the necessary methods to initialize the garage
        GameDataManager.instance.PlayerDataUpdate();
        GameDataManager.instance.GetToken();
        GameDataManager.instance.CarAsNFTGarage();

        // Wait until the car data is loaded
        yield return new WaitUntil(() => GameDataManager.instance.CarDataLoaded);

        // Once the condition is met, initialize the garage and update stats
        if (spawnManager == null) yield break;
        // Rebuilds after the car data arrives, since the list built in OnEnable may have been
        // taken before loading finished.
        Init(true);
        GarageStatsUpdate(selectedCarNum);
    }



    void Init(bool Initial)
    {

        initial = Initial;

        // Clearing first keeps repeated Init calls from adding the same cars twice.
        CurrentCarList.Clear();

        OwnedCars = spawnManager.GetPlayerCars(false);

        UpdateCarList();
        RefreshCanvas();
    }

    void RefreshCanvas()
    {

        UpdateCarInfo();

    }

    void UpdateCarList()
    {
        // With no owned cars the list stays empty, and RefreshCanvas in Init shows the zeroed
        // display.
        if (OwnedCars.Length == 0) { return; }
        else
        {
            AddOwnedCars();
        }
    }

    void AddOwnedCars()
    {
        foreach (Car car in OwnedCars)
        {
            CurrentCarList.Add(car);
        }
        UpdateCarInfo();



    }

    void UpdateCarInfo()
    {
        if (CurrentCarList.Count > 0)
        {
            G_CarImage.color = Color.white;
            // selectedCarNum is used as the list index, so it must stay below the list's count.
            GarageStatsUpdate(selectedCarNum);
        }
        else
        {
            CarStatsAtZero();
           
            G_CarImage.color = Color.black;

            Debug.Log("Nothing To Show");
        }
    }

    //CarStats Related

    void CarStatsAtZero()
    {
        t_Speed.text = "--";
        t_Durability.text = "--";
        t_Handeling.text = "--";
        t_Acceleration.text = "--";

        G_topSpeed.fillAmount = 0;
        G_acceleration.fillAmount = 0;
        G_handeling.fillAmount = 0;
        G_durability.fillAmount = 0;
    }

    //Garage      **

    float DisplayStats(float Max, float Current)
    {
        // Multiplying by 100 and then by 0.01 cancels out, giving Current / Max as the fill; for
        // example 14.065 over maxSpeed 28.13 gives 0.5.
        float value = Current * 100f / Max;

        return value * 0.01f;
    }

    void GarageStatsUpdate(int i)
    {
        if (CurrentCarList.Count < 1) { Debug.Log("No cars in CurrentCarList."); return; }

        // Clears the flag on every car so only the car at index i ends up marked as selected.
        foreach (Car car in CurrentCarList)
        {
            car.SelectedCar = false;
        }

        CurrentCarList[i].SelectedCar = true;
        car = CurrentCarList[i];

        // CarLevel indexes the per-level stats array, so it must be a valid index into level.
        Carstat stat = car.carstatsHolder.level[car.CarLevel];
        G_CarImage.sprite = car.carIcon;

        G_topSpeed.fillAmount = DisplayStats(maxSpeed, stat.topSpeed);
        G_acceleration.fillAmount = DisplayStats(maxAcceleration, stat.accleration );
        G_handeling.fillAmount = DisplayStats(maxHandling, stat.handling);
        G_durability.fillAmount = DisplayStats(maxDurability, stat.maxHealth);

        // Speed text is topSpeed times 7.2, rounded; a topSpeed of 28.13 shows 203.
        int topSpeedKmh = Mathf.RoundToInt(stat.topSpeed * 7.2f);
        t_Speed.text = topSpeedKmh.ToString();
        t_Durability.text = stat.maxHealth.ToString();
        t_Handeling.text = stat.handling.ToString();

        // Acceleration text is the stat times 14.4, rounded; an acceleration of 5 shows 72.
        int accelerationKmh = Mathf.RoundToInt((stat.accleration * 7.2f) * 2);
        t_Acceleration.text = accelerationKmh.ToString();


    }

    private void OnDisable()
    {
        GameDataManager.instance.OnRefreshUi -= RefreshCanvas;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
