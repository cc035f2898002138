/*
 * Runs the garage screen: it lists the player's owned cars one class tab at a time, draws the
 * shown car's stat bars for its current and next level, and sends upgrade requests to the server.
 * OnEnable and the Start coroutine both call Init, the second one after GameDataManager reports
 * CarDataLoaded. Init takes the owned cars from SpawnManager and picks a tab. OnClassBtnPressed
 * then filters those cars into CurrentCarList, and GarageStatsUpdate draws the car at
 * selectedCarNum. NextOption and PrevOption move that index. After an upgrade the data is reloaded
 * and Init(false) redraws the same tab and car.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OuterGarageCanvas : MonoBehaviour
{
    [SerializeField] private Button UpgradeButton;
    /// <summary>
    /// Holds the owned cars of the active class only. It is cleared and refilled on every tab
    /// change, so selectedCarNum always indexes into this list.
    /// </summary>
    [SerializeField] private List<Car> CurrentCarList = new();
    [SerializeField] private Color color_selected;
    /// <summary>
    /// The car shown now; Cor_UpgradeCar sends its id and nftId to the server.
    /// </summary>
    private Car car;
    /// <summary>
    /// Class tab buttons. Index i maps to a class through the switch in OnClassBtnPressed; the
    /// chosen tab is tinted white and scaled up.
    /// </summary>
    [SerializeField] private Button[] buttons;

    private SpawnManager spawnManager;

    /// <summary>
    /// Every car the player owns, filled from SpawnManager on each Init call.
    /// </summary>
    [SerializeField] private Car[] OwnedCars;

    [SerializeField] private CarClass carClass;

    /// <summary>
    /// Index of the shown car in CurrentCarList. It is reset to 0 when the tab changes, and kept
    /// when the same tab is redrawn.
    /// </summary>
    [Header("Garage Related")] private int selectedCarNum;
    private int SelectedClassOption;

    private CarStats carstat;

    #region GarageComponents

    [Header("Garage UI")] [SerializeField] private TextMeshProUGUI G_CarName;
    [SerializeField] private Image G_CarImage;

    [SerializeField] private Image G_topSpeed;
    [SerializeField] private Image G_acceleration;
    [SerializeField] private Image G_handeling;
    [SerializeField] private Image G_durability;

    [SerializeField] private Image G_Up_topSpeed;
    [SerializeField] private Image G_Up_acceleration;
    [SerializeField] private Image G_Up_handeling;
    [SerializeField] private Image G_Up_durability;

    [SerializeField] private TextMeshProUGUI t_Speed;
    [SerializeField] private TextMeshProUGUI t_Acceleration;
    [SerializeField] private TextMeshProUGUI t_Durability;
    [SerializeField] private TextMeshProUGUI t_Handeling;

    [SerializeField] private TextMeshProUGUI t_Diff_Speed;
    [SerializeField] private TextMeshProUGUI t_Diff_Acceleration;
    [SerializeField] private TextMeshProUGUI t_Diff_Durability;
    [SerializeField] private TextMeshProUGUI t_Diff_Handeling;

    [SerializeField] private TextMeshProUGUI t_UpGradeCost;

    [SerializeField] private TextMeshProUGUI t_Gem;
    [SerializeField] private TextMeshProUGUI t_Coin;
    [SerializeField] private TextMeshProUGUI t_Fuel;

    [SerializeField] private Image BackGlow;
    [SerializeField] private Image FrontGlow;

    /// <summary>
    /// Glow colours for classes F, A, B, C and S, applied by CarGlowSetter.
    /// </summary>
    [SerializeField] private Color f;
    [SerializeField] private Color a;
    [SerializeField] private Color b;
    [SerializeField] private Color c;
    [SerializeField] private Color s;
    /// <summary>
    /// Scale of unselected tabs (min) and of the selected tab (max).
    /// </summary>
    [SerializeField] private float CarClass_MinSize = 0.8f;
    [SerializeField] private float CarClass_MaxSize = 1.2f;

    /// <summary>
    /// Stars: CarStarUpdate turns on the first CarLevel entries, so this array needs at least as
    /// many entries as the highest level shown.
    /// </summary>
    [SerializeField] private GameObject[] Stars;

    /// <summary>
    /// Values that fill a stat bar completely. DisplayStats divides each raw stat by its matching
    /// value here.
    /// </summary>
    private readonly float maxSpeed = 28.13f;
    private readonly float maxAcceleration = 5;
    private readonly float maxDurability = 90;
    private readonly float maxHandeling = 50;
    #endregion

    [SerializeField] private Button button;
    [SerializeField] private GameObject carPanel;
    [SerializeField] private Sprite carSprite;
    [SerializeField] private Sprite weaponSprite;
    [SerializeField] private GameObject weaponPanel;
    /// <summary>
    /// Copy of the last Init argument. While it is true, any tab press resets selectedCarNum to 0.
    /// </summary>
    private bool initial;
    /// <summary>
    /// Swaps between the car panel and the weapon panel, based on which one is visible now, and
    /// changes the button sprite to match.
    /// </summary>
    public void OnButtonClick()
    {
        if (carPanel.activeInHierarchy)
        {
            button.GetComponent<Image>().sprite = weaponSprite;
            carPanel.SetActive(false);
            weaponPanel.SetActive(true);
        }
        else
        {
            button.GetComponent<Image>().sprite = carSprite;
            carPanel.SetActive(true);
            weaponPanel.SetActive(false);
        }
    }
    
    
    /// <summary>
    /// Subscribes the currency texts to GameDataManager refreshes. If no SpawnManager can be found,
    /// it returns before Init, because Init reads the cars from it; the subscription stays in
    /// place.
    /// </summary>
    private void OnEnable()
    {
        GameDataManager.instance.OnRefreshUi += RefreshCanvas;
        spawnManager = SpawnManager.Instance;

        if (spawnManager == null)
        {
            spawnManager = FindAnyObjectByType<SpawnManager>();

            if (spawnManager == null)
            {
                return;
            }
        }

        Init(true);
    }


    private void Start()
    {
       // OnEnable runs before Start, so the first opening of the garage can call Init twice: once
       // with cached data and once after the reload.
       StartCoroutine( InitializeGarage());
    }

    /// <summary>
    /// Requests fresh player, token and car data, waits until GameDataManager marks the car data
    /// loaded, and then rebuilds and draws the garage.
    /// </summary>
    IEnumerator InitializeGarage()
    {
        GameDataManager.instance.PlayerDataUpdate();
        GameDataManager.instance.GetToken();
        GameDataManager.instance.CarAsNFTGarage();
        yield return new WaitUntil(() => GameDataManager.instance.CarDataLoaded);
        Init(true);
        GarageStatsUpdate(selectedCarNum);
    }

    private void OnDisable()
    {
        // Pairs with the subscription in OnEnable, so a disabled garage is no longer called when
        // the UI refreshes.
        GameDataManager.instance.OnRefreshUi -= RefreshCanvas;

    }


    /// <summary>
    /// Rebuilds the owned car list and redraws the active tab. Initial true searches for the first
    /// tab that has a car; false keeps the current tab and car index.
    /// </summary>
    void Init(bool Initial)
    {
        Debug.Log("Init called with Initial: " + Initial);

        initial = Initial; 
        CurrentCarList.Clear();
        OwnedCars = spawnManager.GetPlayerCars(false);

        // Initialize garage once
        for (int i = 0; Initial && i < buttons.Length; i++)
        {
            // Casts each tab index to CarClass and stops at the first one that yields a car. If
            // none does, SelectedClassOption keeps its earlier value.
            carClass = (CarClass)i;
            CurrentCarList.Clear();
            UpdateCarList();
            if (CurrentCarList.Count > 0) //load class button which has a vehicle
            {
                SelectedClassOption = i;
                break;
            }
        }

        // With Initial false, SelectedClassOption is unchanged, so OnClassBtnPressed keeps
        // selectedCarNum and the same car is shown again.
        OnClassBtnPressed(SelectedClassOption);

        RefreshCanvas();
    }

    /// <summary>
    /// Shows gems, coins and fuel from GameDataManager's player data. It also runs on each
    /// OnRefreshUi event.
    /// </summary>
    void RefreshCanvas()
    {
        t_Gem.text = GameDataManager.instance.DataHolder.data.currency.gems.ToString();
        t_Coin.text = GameDataManager.instance.DataHolder.data.currency.coins.ToString();
        t_Fuel.text = GameDataManager.instance.DataHolder.data.fuel_left.ToString();
    }

    /// <summary>
    /// Tints every tab with color_selected, then tints tab i white; i must be a valid index into
    /// buttons.
    /// </summary>
    void DeselectButtons(int i)
    {
        foreach (var btn in buttons)
        {
            btn.GetComponent<Image>().color = color_selected;
        }

        buttons[i].GetComponent<Image>().color = Color.white;
    }

    #region P_UI_Generation

    /// <summary>
    /// Entry point for the tab buttons: it resets or keeps the car index, highlights tab i, sets
    /// carClass and refilters the list.
    /// </summary>
    public void OnClassBtnPressed(int i)
    {
        
        // Pressing the tab that is already active keeps the shown car, unless initial is still
        // true.
        if (initial == true || i != SelectedClassOption)
        {
            selectedCarNum = 0;  // Reset the selected index for car categories
        }


        SelectedClassOption = i;
        DeselectButtons(i);
        // Tab order is F, C, B, A, S. An index outside 0 to 4 leaves carClass unchanged.
        switch (i)
        {
            case 0:
                carClass = CarClass.F;
                break;
            case 1:
                carClass = CarClass.C;
                break;
            case 2:
                carClass = CarClass.B;
                break;
            case 3:
                carClass = CarClass.A;
                break;
            case 4:
                carClass = CarClass.S;
                break;
        }

        CurrentCarList.Clear();
        UpdateCarList();
        UpdateSizeOfTheButton(i);
    }

    /// <summary>
    /// Shrinks all tabs to CarClass_MinSize and enlarges tab i to CarClass_MaxSize; with the
    /// defaults that is 0.8 versus 1.2.
    /// </summary>
    private void UpdateSizeOfTheButton(int i)
    {
        foreach (var btn in buttons)
        {
            btn.transform.localScale = Vector3.one * CarClass_MinSize;
        }

        buttons[i].transform.localScale = Vector3.one * CarClass_MaxSize;
    }

    private void UpdateCarList()
    {
        // When the player owns no cars, neither the filter nor UpdateCarInfo runs, so the panel
        // keeps its earlier contents.
        if (OwnedCars.Length != 0)
        {
            FilterCarsByClass();
        }
    }

    /// <summary>
    /// Appends to CurrentCarList, which callers clear first, and then redraws the info panel.
    /// </summary>
    private void FilterCarsByClass()
    {
        foreach (var eachCar in OwnedCars)
        {
            if (eachCar.carClass == carClass)
            {
                CurrentCarList.Add(eachCar);
            }
        }

        UpdateCarInfo();
    }

    private void UpdateCarInfo()
    {
        // Sets the glows to white first; GarageStatsUpdate then recolours them for the class
        // through CarGlowSetter.
        if (CurrentCarList.Count > 0)
        {
            FrontGlow.color = Color.white;
            BackGlow.color = Color.white;
            G_CarImage.color = Color.white;
            GarageStatsUpdate(selectedCarNum);
        }
        else
        {
            // With no car in this class, the panel shows a black silhouette, "--" stats, no stars,
            // no cost and a disabled upgrade button.
            FrontGlow.color = Color.black;
            BackGlow.color = Color.black;
            G_CarName.text = "";
            t_UpGradeCost.text = "";
            CarStatsAtZero();
            UpgradeButton.interactable = false;
            G_CarImage.color = Color.black;
            foreach (var star in Stars)
            {
                star.SetActive(false);
            }

            Debug.Log("Nothing To Show");
        }
    }

    /// <summary>
    /// Placeholder state for an empty class: dashes in every text and all eight bars emptied.
    /// </summary>
    private void CarStatsAtZero()
    {
        t_Speed.text = "--";
        t_Durability.text = "--";
        t_Handeling.text = "--";
        t_Acceleration.text = "--";

        t_Diff_Acceleration.text = "--";
        t_Diff_Durability.text = "--";
        t_Diff_Handeling.text = "--";
        t_Diff_Speed.text = "--";

        G_topSpeed.fillAmount = 0;
        G_acceleration.fillAmount = 0;
        G_handeling.fillAmount = 0;
        G_durability.fillAmount = 0;

        G_Up_topSpeed.fillAmount = 0;
        G_Up_acceleration.fillAmount = 0;
        G_Up_handeling.fillAmount = 0;
        G_Up_durability.fillAmount = 0;
    }

    /// <summary>
    /// Maps the class to its glow colour; a class not listed leaves the glow as it is.
    /// </summary>
    private void CarGlowSetter(CarClass carClass)
    {
        switch (carClass)
        {
            case CarClass.F:
                SetColor(f);
                break;
            case CarClass.A:
                SetColor(a);
                break;
            case CarClass.B:
                SetColor(b);
                break;
            case CarClass.C:
                SetColor(c);
                break;
            case CarClass.S:
                SetColor(s);
                break;
            default:
                break;
        }
    }

    private void SetColor(Color color)
    {
        BackGlow.color = color;
        FrontGlow.color = color;
    }

    #endregion


    #region Garage

    /// <summary>
    /// Works out to Current / Max. For example, topSpeed 14.065 against 28.13 gives a fill of 0.5;
    /// Image.fillAmount clamps anything above 1.
    /// </summary>
    private float DisplayStats(float Max, float Current)
    {
        return (((Current * 100) / Max) * 0.01f);
    }

    /// <summary>
    /// Draws car i from CurrentCarList. It compares the stats for level CarLevel with those for
    /// CarLevel + 1 and sets the name, icon, bars, texts, glow and stars. It returns early on an
    /// empty list; otherwise i must be in range.
    /// </summary>
    private void GarageStatsUpdate(int i)
    {
        Debug.Log($"GarageStatsUpdate called with index: {i}");
        if (CurrentCarList.Count < 1)
        {
            Debug.Log($"No cars in CurrentCarList.");
            return;
        }

        // Clears SelectedCar on every car in the list so that only the shown car carries the flag.
        foreach (var eachCar in CurrentCarList)
        {
            eachCar.SelectedCar = false;
        }

        CurrentCarList[i].SelectedCar = true;
        car = CurrentCarList[i];
       
            // This local holds the stats to compare against; both branches below replace it.
            Carstat carstat = new Carstat();
            car = CurrentCarList[i];
        
        car.SelectedCar = true;
        
        // carstatsHolder.level is indexed by CarLevel. While the level is below 5, the next entry
        // is read too, so the array needs entries up to index 5.
        Carstat MainCarStat = car.carstatsHolder.level[car.CarLevel];
        // count car stats
        if (car.CarLevel < 5)
        {
            UpgradeButton.interactable = true;
            carstat = car.carstatsHolder.level[car.CarLevel + 1];
            t_UpGradeCost.text = car.carstatsHolder.level[car.CarLevel + 1].PriceToUpgrade + "";
        }
        else
        {
            UpgradeButton.interactable = false;
            // At the top level the next-level bars match the current ones, so every difference
            // reads "+ 0".
            carstat = MainCarStat;
            t_UpGradeCost.text = "Maxed Out";
        }

        G_CarName.text = car.carName;

        G_CarImage.sprite = car.carIcon;
        G_topSpeed.fillAmount = DisplayStats(maxSpeed, MainCarStat.topSpeed);
        G_acceleration.fillAmount = DisplayStats(maxAcceleration, MainCarStat.accleration);
        G_handeling.fillAmount = DisplayStats(maxHandeling, MainCarStat.handling);
        G_durability.fillAmount = DisplayStats(maxDurability, MainCarStat.maxHealth);

        G_Up_topSpeed.fillAmount = DisplayStats(maxSpeed, carstat.topSpeed);
        G_Up_acceleration.fillAmount = DisplayStats(maxAcceleration, carstat.accleration);
        G_Up_handeling.fillAmount = DisplayStats(maxHandeling, carstat.handling);
        G_Up_durability.fillAmount = DisplayStats(maxDurability, carstat.maxHealth);

        // Speed values are multiplied by 7.2 and acceleration values by 7.2 twice over before
        // rounding. For example, an acceleration gain of 0.5 shows as "+ 7" (0.5 × 14.4 = 7.2).
        // Durability and handling show their raw difference.
        t_Diff_Acceleration.text =
            "+ " + (Mathf.RoundToInt(((carstat.accleration - MainCarStat.accleration) * 7.2f) * 2)).ToString();
        t_Diff_Durability.text = "+ " + (carstat.maxHealth - MainCarStat.maxHealth);
        t_Diff_Handeling.text = "+ " + (carstat.handling - MainCarStat.handling);
        t_Diff_Speed.text = "+ " + (Mathf.RoundToInt(((carstat.topSpeed - MainCarStat.topSpeed) * 7.2f)));

        CarGlowSetter(car.carClass);
        // For example, a topSpeed of 20 shows as 144, and an acceleration of 5 shows as 72.
        int Speed = Mathf.RoundToInt(MainCarStat.topSpeed * 7.2f);
        t_Speed.text = Speed.ToString();

        t_Durability.text = MainCarStat.maxHealth.ToString();
        t_Handeling.text = MainCarStat.handling.ToString();

        int Acceleration = Mathf.RoundToInt(MainCarStat.accleration * 7.2f * 2);

        t_Acceleration.text = Acceleration.ToString();
        CarStarUpdate(car.CarLevel);
    }

    /// <summary>
    /// Hides every star and then shows the first level of them; level 0 leaves all stars hidden.
    /// </summary>
    private void CarStarUpdate(int level)
    {
        foreach (var star in Stars)
        {
            star.SetActive(false);
        }

        for (int i = 0; i < level; i++)
        {
            Stars[i].SetActive(true);
        }
    }

    /// <summary>
    /// Wraps around: with 3 cars, index 2 goes to 3, which is reset to 0.
    /// </summary>
    public void NextOption()
    {
        selectedCarNum += 1;
        if (selectedCarNum >= CurrentCarList.Count)
        {
            selectedCarNum = 0;
        }

        GarageStatsUpdate(selectedCarNum);
    }

    /// <summary>
    /// Wraps around to the last car. On an empty list the index becomes -1, and GarageStatsUpdate
    /// returns before using it.
    /// </summary>
    public void PrevOption()
    {
        selectedCarNum -= 1;
        if (selectedCarNum < 0)
        {
            selectedCarNum = CurrentCarList.Count - 1;
        }

        GarageStatsUpdate(selectedCarNum);
    }

    public void UpGradeCar()
    {
        StartCoroutine(Cor_UpgradeCar());
    }

    /// <summary>
    /// Shows the loading screen and disables the button so the upgrade cannot be sent twice while
    /// the request is in flight.
    /// </summary>
    private IEnumerator Cor_UpgradeCar()
    {
        LoadingCanvas.Instance.EnableGearLoadingScreen();
        UpgradeButton.interactable = false;

        WWWForm form = new WWWForm();
        form.AddField("car_uid", car.id);
        form.AddField("nft_id", car.nftId);

        // POSTs car_uid and nft_id to the upgrade link with the player's _id appended, authorised
        // by a bearer token from GameDataManager.
        using (UnityWebRequest request = UnityWebRequest.Post(
                   GameDataManager.instance.Link.Link_UpgradeNftCar()
                   + GameDataManager.instance.DataHolder.data._id, form))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            Debug.Log("Starting upgrade coroutine.");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                int responseCode = (int)request.responseCode;
                Debug.Log("Response Code: " + responseCode);
                Debug.Log("Response Text: " + request.downloadHandler.text);

                // Only status 201 counts as success. The player and car data are then reloaded,
                // and SpawnManager converts the server data before the panel is redrawn.
                if (responseCode == 201)
                {
                    Debug.Log("Upgrade successful, updating player data.");
                    GameDataManager.instance.PlayerDataUpdate();
                    GameDataManager.instance.CarAsNFTGarage();
                    yield return new WaitUntil(() => GameDataManager.instance.CarDataLoaded);
                    SpawnManager.Instance.ServerDataToGameData();
                    yield return new WaitUntil(() => SpawnManager.Instance.CarDataLoaded);

                    {
                        string errorMessage = "Car Upgraded Successfully!!!!";
                        Debug.Log("Displaying success message.");
                        MessageManager.Instance.ShowMessage(errorMessage);
                    }

                    RefreshCarDataAndUI();
                    Debug.Log("Disabling loading screens.");
                    LoadingCanvas.Instance.DisableAllLoadingScreens();
                }
                else
                {
                    string errorMessage = "Update Unsuccessful. Please try again!!";
                    Debug.Log("Displaying failure message.");
                    MessageManager.Instance.ShowMessage(errorMessage);
                }
            }
            else
            {
                // Any request whose result is not Success shows this coins message, and the
                // response body is logged.
                string errorMessage = "You don't have enough coins.";
                Debug.Log("Displaying insufficient coins message.");
                MessageManager.Instance.ShowMessage(errorMessage);
                Debug.Log(request.downloadHandler.text);
            }
        }

        Debug.Log("Reinitializing UI.");
        // Runs after every branch and rebuilds the list from SpawnManager's updated cars, keeping
        // the same tab and car index. The loading screen is also closed here because the failure
        // branches leave it open.
        Init(false);

        Debug.Log("Ensuring loading screens are disabled.");
        LoadingCanvas.Instance.DisableAllLoadingScreens();
    }


    /// <summary>
    /// Redraws the car at selectedCarNum from the current list and then resets its stars to the
    /// car's level.
    /// </summary>
    void RefreshCarDataAndUI()
    {
        GarageStatsUpdate(selectedCarNum);
        CarStarUpdate(car.CarLevel);
        Debug.Log("Car stars updated.");
    }

    /// <summary>
    /// Yields one frame at a time until condition returns true. It gives up and logs an error after
    /// timeout seconds, measured in scaled Time.time.
    /// </summary>
    IEnumerator WaitForCondition(System.Func<bool> condition, string conditionName, float timeout = 10f)
    {
        float startTime = Time.time;
        while (!condition())
        {
            if (Time.time - startTime > timeout)
            {
                Debug.LogError("Timeout waiting for " + conditionName);
                yield break;
            }

            yield return null;
        }

        Debug.Log(conditionName + " condition met.");
    }

    #endregion
}
