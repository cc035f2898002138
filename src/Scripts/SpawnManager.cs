/*
 * Keeps one persistent instance that holds the car and weapon catalog. On Start it downloads car
 * stats, parses the JSON into ServerCarReq, writes the values onto the per-level Carstat entries
 * of catalog cars with matching ids, and then sets CarDataLoaded. GetPlayerCars rebuilds OwnedCar
 * from GameDataManager's owned-car list by copying each matching catalog car and giving the copy
 * the owned level and nft id. The GetCarStat overloads read from the catalog or from that owned
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;
using Unity.Netcode;
using UnityEngine.UI;
using ES3Types;
using Unity.Services.Lobbies.Models;
using Unity.Services.Lobbies;
using Unity.Services.Relay.Models;
using Unity.Services.Relay;
using UnityEngine.Networking;
using UnityEngine.AddressableAssets;

public class SpawnManager : MonoBehaviour
{
    //Debug Only
    public bool DebugMode;

    /// <summary>
    /// Set to true after server stats are applied, but GetPlayerCars overwrites it with whatever
    /// value the caller passes.
    /// </summary>
    public bool CarDataLoaded { get; private set; }


    GameDataManager gameDataManager;

    [SerializeField] public Car[] Cars;

    [SerializeField] WeaponClass[] Weapon;

    [TextArea(20, 40)] public string JsonString;

    [Header("Car List")]
    [HideInInspector] public CarList[] PlayableCarList;
    [HideInInspector] public AiList[] AiList;



    /// <summary>
    /// Rebuilt from scratch on each GetPlayerCars call; it stays empty until the first call.
    /// </summary>
    [SerializeField] private List<Car> OwnedCar = new List<Car>();




    [System.Serializable]
    public class WeaponStats
    {
        public float duration;
        public float effectMultiplier;
        public float lifeTime;
        public float damage;
    }

    [System.Serializable]
    public class WeaponClass
    {
        public WeaponType weaponType;
        public WeaponStats[] WeaponStats;

    }
    public enum WeaponType
    {
        NITRO,
        SHIELD,
        ROCKET,
        OIL,
        BOMB
    }


    /// <summary>
    /// Field names must match the server JSON keys, because JsonUtility maps them by name; renaming
    /// one leaves that value at its default.
    /// </summary>
    [System.Serializable]
    public class ServerCarReq
    {
        public int status;
        public ServerCarData[] car_data;
        public string message;
    }

    // Custom class to store car data received from server
    [System.Serializable]
    public class ServerCarData
    {
        public string _id;
        public string car_name;
        public string car_class;
        public string car_type;
        public string car_price;
        /// <summary>
        /// Read in parallel with the game's Carstat level array, one entry per level index.
        /// </summary>
        public ServerCarStats[] car_stats;
    }

    // Custom class to store car stats from server

    [System.Serializable]
    public class ServerCarStats
    {

        public float maxHealth;

        public float topSpeed;

        public float accleration;

        public float acclerationTime;

        public float DeacclerationTime;

        public float handling;

        public float nitro;

        public float obstacleDodgeProbability;

        public float powerUseProbability;

        public float priceToUpgrade;

    }

    /// <summary>
    /// Holds the last successfully parsed server response.
    /// </summary>
    [SerializeField] ServerCarReq serverCarStatsData;


    public static SpawnManager Instance;


    /// <summary>
    /// The first instance is kept and survives scene loads. Later copies are destroyed, but Destroy
    /// only takes effect at the end of the frame, so a copy still reads GameDataManager.instance.
    /// </summary>
    private void Awake()
    {

        if (SpawnManager.Instance == null)
        {
            SpawnManager.Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        // This may be null, depending on Awake order; GetPlayerCars looks the instance up again
        // when needed.
        gameDataManager = GameDataManager.instance;
    }



    // Start is called before the first frame update
    void Start()
    {
        GetCarstats();
    }

    /// <summary>
    /// Sets both probabilities to 100 on every level of every catalog car.
    /// </summary>
    public void SetValuesinBulk()
    {
        foreach (Car car in Cars)
        {
            foreach (var stats in car.carstatsHolder.level)
            {
                stats.ObstacleDodgeProbability = 100;
                stats.PowerUseProbability = 100;
            }
        }
    }

    /// <summary>
    /// Returns the first catalog car with that name, using the level enum's integer value as the
    /// array index, and null if no car matches.
    /// </summary>
    public Carstat GetCarStat(CarName carName, CarLevel level)
    {
        foreach (Car car in Cars)
        {
            if (car.CarName == carName)
            {
                return car.carstatsHolder.level[(int)level];

            }

        }
        return null;
    }
    /// <summary>
    /// Searches only OwnedCar, so it returns null until GetPlayerCars has filled the list; the
    /// owned copy's CarLevel chooses the index.
    /// </summary>
    public Carstat GetCarStat(CarName carName)
    {


        foreach (Car car in OwnedCar)
        {
            if (carName == car.CarName)
            {
                return car.carstatsHolder.level[car.CarLevel];
            }
        }

        return null;
    }

    public AssetReference GetAddressableAi(CarName carName)
    {
        foreach (Car car in Cars)
        {
            if (car.CarName == carName)
            {
                return car.aiCar;
            }
        }

        return null;
    }

    /// <summary>
    /// Each owned entry is matched by id against every catalog car, so a repeated id in the owned
    /// list adds repeated copies. Loading screens are closed on both paths, and the method returns
    /// null when no GameDataManager exists.
    /// </summary>
    public Car[] GetPlayerCars(bool carloaded)
    {
        OwnedCar.Clear();

        if (gameDataManager == null)
        {
            gameDataManager = GameDataManager.instance;

        }


        if (gameDataManager != null)
        {
            foreach (var ownedCar in gameDataManager.nftCars.user_owned_cars)
            {
                foreach (var car in Cars)
                {
                    if (ownedCar.car_uid == car.id)
                    {
                        // Set before the copy, so both the catalog car and its copy report Owned
                        // as true.
                        car.Owned = true;

                        Car tempCar = new Car();
                        CopyValuesFrom(car, tempCar);
                        tempCar.CarLevel = ownedCar.car_level;
                        tempCar.nftId = ownedCar.nft_id;
                        OwnedCar.Add(tempCar);

                    }
                }
            }

            CarDataLoaded = carloaded;

            if (LoadingCanvas.Instance != null)
            {
                LoadingCanvas.Instance.DisableAllLoadingScreens();
            }

            return OwnedCar.ToArray();
        }
        else
        {
            if (LoadingCanvas.Instance != null)
            {
                LoadingCanvas.Instance.DisableAllLoadingScreens();

            }
        }








        return null;
    }


    /// <summary>
    /// Copies field by field; any Car field not listed here keeps the Destination's default.
    /// </summary>
    void CopyValuesFrom(Car Source, Car Destination)
    {
        Destination.carName = Source.carName;
        Destination.id = Source.id;
        Destination.CarName = Source.CarName;
        Destination.carIcon = Source.carIcon;
        Destination.carClass = Source.carClass;
        Destination.carType = Source.carType;
        Destination.nftId = Source.nftId;
        Destination.CarLevel = Source.CarLevel;
        Destination.aiLoaded = Source.aiLoaded;
        Destination.Owned = Source.Owned;
        Destination.SelectedCar = Source.SelectedCar;
        Destination.playerCar = Source.playerCar;
        Destination.aiCar = Source.aiCar;
        Destination.carstatsHolder = Source.carstatsHolder;
    }








    void GetCarstats()
    {
        StartCoroutine(GetStats());
    }

    /// <summary>
    /// The URL comes from GameDataManager.instance, so that instance must exist by Start. On a
    /// failed request nothing is parsed and CarDataLoaded is left unchanged. The using block
    /// disposes the request after it finishes.
    /// </summary>
    IEnumerator GetStats()
    {
        using (var uwr = UnityWebRequest.Get(GameDataManager.instance.Link.Link_Get_CarstatsFromServer()))
        {
            yield return uwr.SendWebRequest();

            if (uwr.result == UnityWebRequest.Result.Success)
            {
                serverCarStatsData = JsonUtility.FromJson<ServerCarReq>(uwr.downloadHandler.text);
                ServerDataToGameData();
            }
        }



    }


    /// <summary>
    /// Each catalog car takes the first server entry with the same id, and cars with no match keep
    /// their current stats. CarDataLoaded becomes true even if no car matched.
    /// </summary>
    public void ServerDataToGameData()
    {
        foreach (var item in Cars)
        {
            foreach (var car in serverCarStatsData.car_data)
            {
                if (item.id == car._id)
                {

                    ApplyServerCarDataToGameCarData(item.carstatsHolder.level, car.car_stats);
                    break;

                }
            }
        }
        CarDataLoaded = true;

    }


    /// <summary>
    /// The length check skips the whole car when the server sends fewer levels. With 5 game levels,
    /// 4 server entries copy nothing, while 6 copy the first 5.
    /// </summary>
    private void ApplyServerCarDataToGameCarData(Carstat[] g_car, ServerCarStats[] s_car)
    {
        for (int i = 0; i < g_car.Length; i++)
        {
            if (s_car.Length < g_car.Length)
            {
                break;
            }
            ApplyCarData(g_car[i], s_car[i]);



        }

    }

    /// <summary>
    /// Copies the ten server values one to one onto the game stat, including the lowercase-named
    /// probability and price fields.
    /// </summary>
    private void ApplyCarData(Carstat g_car, ServerCarStats s_car)
    {
        g_car.maxHealth = s_car.maxHealth;


        g_car.topSpeed = s_car.topSpeed;


        g_car.accleration = s_car.accleration;


        g_car.acclerationTime = s_car.acclerationTime;


        g_car.DeacclerationTime = s_car.DeacclerationTime;


        g_car.handling = s_car.handling;


        g_car.nitro = s_car.nitro;


        g_car.ObstacleDodgeProbability = s_car.obstacleDodgeProbability;


        g_car.PowerUseProbability = s_car.powerUseProbability;


        g_car.PriceToUpgrade = s_car.priceToUpgrade;



    }


    /// <summary>
    /// Writes the serialized Weapon array into the JsonString text area, where it can be viewed in
    /// the Inspector.
    /// </summary>
    public void TojsonData()
    {

        JsonString = JsonHelper.ToJson(Weapon, true);
    }
}
