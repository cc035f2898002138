/*
 * Offers a free car to a user who owns none by fetching car ids from the server and matching each
 * id against SpawnManager's Cars array. The user browses the matches with Next and Previous, and
 * ApplyCarData fills the name, icon and stat bars. SaveCar then posts the shown car's id with the
 * stored bearer token, records the claim and hides the panel. car, carList and carIndex are shared
 * state: the fetch resets them and every browse step reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CarfetchScript : MonoBehaviour
{
    [SerializeField] private Car car;
    [SerializeField] private Image CarSprite;
    [SerializeField] private TextMeshProUGUI TM_CarName;
    [SerializeField] private List<Car> carList = new List<Car>();
    [SerializeField] private Image img_TopSpeed, img_Acceleration, img_Handeling, img_Durability;
    [SerializeField] private TextMeshProUGUI t_Speed, t_Acceleration, t_Durability, t_Handeling;
    [SerializeField] private GameObject tutorialPanel, shine, frame;
    private int carIndex;

    [System.Serializable]
    public class FetchCarReq
    {
        public string status;
        public Cardata[] car_data; // Add this array to hold multiple cars

    }

    [System.Serializable]
    public class Cardata
    {
        public string _id;


    }
    public FetchCarReq FetchedCarData;

    private void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// Users who already own a car get the panel hidden instead of a fetch. The tutorial objects
    /// below are still set either way, and are shown only when neither TutorialCompleted nor
    /// TutorialPlayed is stored as 1.
    /// </summary>
    public void Init()
    {
        if (GameDataManager.instance.nftCars.user_owned_cars.Length == 0)
        {
            FetchCar();
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Check if tutorial is completed; deactivate the tutorial panel if it is
        bool tutorialCompleted = PlayerPrefs.GetInt("TutorialCompleted") == 1;
        bool tutorialPlayed = PlayerPrefs.GetInt("TutorialPlayed") == 1;
        tutorialPanel.SetActive(!tutorialCompleted && !tutorialPlayed);
        shine.SetActive(!tutorialCompleted && !tutorialPlayed);
        frame.SetActive(!tutorialCompleted && !tutorialPlayed);
    }
    /// <summary>
    /// On first activation OnEnable runs before Start, so Init runs twice and a fetch can be
    /// started twice; Start also copies the stored token into GameDataManager.
    /// </summary>
    void Start()
    {
        Init();
       
        
        GameDataManager.instance.SetToken(PlayerPrefs.GetString("Token"));
    }
    public void FetchCar()
    {
        StartCoroutine(FetchCarsRequest());
    }

    IEnumerator FetchCarsRequest()
    {

        using (UnityWebRequest www = UnityWebRequest.Get(GameDataManager.instance.Link.Link_CarFetch()))
        {

            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {

                // carList is cleared before the new data is matched, so each fetch replaces the
                // list rather than adding to it.
                var fetchedData = www.downloadHandler.text;

                // Reset the list and index
                carList.Clear();

                FetchedCarData = JsonUtility.FromJson<FetchCarReq>(fetchedData);
                // Loop through the fetched car data and find matching cars in spawnManager.cars[]
                foreach (var c in FetchedCarData.car_data)
                {
                    // Ids with no car in SpawnManager.Instance.Cars are dropped, so carList keeps
                    // the server order but may be shorter than car_data.
                    Car selectedCar = Array.Find(SpawnManager.Instance.Cars, car => car.id == c._id);
                    if (selectedCar != null)
                    {
                        // Add the matched car to the list
                        carList.Add(selectedCar);
                    }
                }

                carIndex = 0;
                // Shows the first match using level index 1, the same level Next and Previous use;
                // with no matches the display keeps whatever it showed before.
                if (carList.Count > 0)
                {
                    car = carList[0];
                    ApplyCarData(car.carIcon, car.carName, car.carstatsHolder.level[1].topSpeed,
                         car.carstatsHolder.level[1].accleration, car.carstatsHolder.level[1].handling, car.carstatsHolder.level[1].maxHealth);
                }

            }
            else
            {
                Debug.LogError("Registration failed: " + www.error);

            }
        }

    }


    /// <summary>
    /// Bars take value/100, with acceleration first scaled by 14.4; the texts show top speed times
    /// 7.2 and acceleration times 28.8, rounded. Example: topSpeed 50, acceleration 5 and
    /// durability 80 give fills 0.5, 0.72 and 0.8 and texts 360, 144 and 80. Image.fillAmount
    /// clamps to 0–1, so values over 100 show a full bar.
    /// </summary>
    void ApplyCarData(Sprite carSprite, string carName, float topSpeed, float acceleration, float handeling, float durability)
    {
        CarSprite.sprite = carSprite;
        TM_CarName.text = carName;
        img_TopSpeed.fillAmount = topSpeed / 100f;
        img_Acceleration.fillAmount = (acceleration * 14.4f) / 100f;
        img_Handeling.fillAmount = handeling / 100f;
        img_Durability.fillAmount = (durability / 100);

        t_Speed.text = Mathf.RoundToInt(topSpeed * 7.2f).ToString();
        t_Durability.text = durability.ToString();
        t_Handeling.text = handeling.ToString();
        t_Acceleration.text = (Mathf.RoundToInt(acceleration * 28.8f)).ToString();
    }


    public void Next()
    {
        if (carList.Count < 1) { return; }
        carIndex = (carIndex + 1) % carList.Count;
        car = carList[carIndex];
        ApplyCarData(car.carIcon, car.carName, car.carstatsHolder.level[1].topSpeed,
             car.carstatsHolder.level[1].accleration, car.carstatsHolder.level[1].handling, car.carstatsHolder.level[1].maxHealth);
    }

    public void Previous()
    {
        if (carList.Count < 1) { return; }
        // Adding Count keeps the left side non-negative, since C# % keeps the dividend's sign:
        // with 3 cars, index 0 gives (0-1+3)%3 = 2.
        carIndex = (carIndex - 1 + carList.Count) % carList.Count;
        car = carList[carIndex];
        ApplyCarData(car.carIcon, car.carName, car.carstatsHolder.level[1].topSpeed,
             car.carstatsHolder.level[1].accleration, car.carstatsHolder.level[1].handling, car.carstatsHolder.level[1].maxHealth);

    }

    public void SaveCar()
    {
        StartCoroutine(Cor_SaveCar());
    }

    IEnumerator Cor_SaveCar()
    {
        WWWForm form = new WWWForm();
        form.AddField("car_uid", car.id);
        Debug.Log(car.id);
        LoadingCanvas.Instance.EnableGearLoadingScreen();

        GameDataManager.instance.SetToken(PlayerPrefs.GetString("Token"));
        string token = PlayerPrefs.GetString("Token");

        // The target is the save link with the user's _id appended directly, and the request
        // carries the PlayerPrefs token as a Bearer header.
        using (UnityWebRequest www = UnityWebRequest.Post(GameDataManager.instance.Link.Link_SaveNftCar() + GameDataManager.instance.DataHolder.data._id, form))
        {
            www.SetRequestHeader("Authorization", $"Bearer {token}");

            yield return www.SendWebRequest();

            string responsetext = www.downloadHandler.text;

            if (www.result == UnityWebRequest.Result.Success)
            {
                int responseCode = (int)www.responseCode; 

                // A 200 or 201 marks the claim in both PlayerPrefs and the profile data and closes
                // the panel, while a 409 means the claim already exists. The profile is refreshed
                // after any completed transfer.
                if (responseCode == 200 || responseCode == 201)
                {
                    PlayerPrefs.SetInt("HasOwnedCars", 1);
                    PlayerPrefs.Save();
                    GameDataManager.instance.DataHolder.data.has_claimed_free_nft = true;
                    Debug.Log(responsetext);
                    Debug.Log("Save NFT Car Coroutine called");
                    gameObject.SetActive(false);
                }
                else if (responseCode == 409)
                {
                    MessageManager.Instance.ShowMessage("You have already claimed free car");
                    gameObject.SetActive(false);
                }

                GameDataManager.instance.UpdateProfile();
            }
            else
            {
                Debug.LogError("Error in Save Car Coroutine: " + responsetext);
                // A failed result still checks for 409, so an existing claim gets its own message
                // instead of the generic failure.
                MessageManager.Instance.ShowMessage(www.responseCode == 409 ? "You have already claimed free car" : "Failed to claim free car");
                gameObject.SetActive(false);
            }
            // Reached on both outcomes, so the loading screen opened before the request is closed
            // either way.
            LoadingCanvas.Instance.DisableAllLoadingScreens();
        }
    }


}
