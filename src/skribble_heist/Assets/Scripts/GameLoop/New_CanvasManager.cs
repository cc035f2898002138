/*
 * Keeps one persistent UI manager that switches canvases, plays a fade transition, loads scenes
 * and fills the garage screen. GarageUpdate finds the first car class, in enum order, in which the
 * player owns a car, and hands its integer value to OnClassBtnPressed as a button index. That
 * method highlights and enlarges the button, sets CurrentClaass, and calls GarageStatsUpdate.
 * GarageStatsUpdate refilters the owned cars by that class, shows the car at selectedCarNum and
 * flags it as SelectedCar. NextOption and PrevOption cycle selectedCarNum through the filtered
 * array, and GetSelectedPlayerCar later reads the flagged car.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Video;
using System.Linq;
using System;
using UnityEngine.AddressableAssets;

public class New_CanvasManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    /// <summary>
    /// Set in Awake by the first instance; any later copy destroys itself.
    /// </summary>
    public static New_CanvasManager instance;
    #endregion

    #region VARIABLES
    public bool NeedToLogin;
    public CanvasType ActiveCanvas;
    /// <summary>
    /// Seconds C_Transition waits after showing the fade canvas before it toggles the target
    /// canvas.
    /// </summary>
    [SerializeField] private float LoadingTime=2f;
    [SerializeField] private Animator fadeEffect;
    /// <summary>
    /// PreviousScreen and CurrentScreen hold one step of history for LoadCanvas and BackButton.
    /// </summary>
    [SerializeField] private GameObject PreviousScreen;
    [SerializeField] private GameObject CurrentScreen;
    #endregion

    #region Canvas Declaration
    [Header("Canvas")]
    private GameObject loginCanvas;
    [SerializeField] private GameObject garageCanvas;
    [SerializeField] private GameObject levelSelectionCanvas;
    [SerializeField] private GameObject storeCanvas;
    [SerializeField] private GameObject mainMenucanvas;
    [SerializeField] private GameObject dailyRewards;
    [SerializeField] private GameObject arenaCanvas;
    [SerializeField] private GameObject termsConditionCanvas;
    [SerializeField] private GameObject profileCanvas;
    [SerializeField] private GameObject commingSoonCanvas;
    [SerializeField] private GameObject levelCanvas;
    [SerializeField] private GameObject campaignCanvas;
    [SerializeField] private GameObject FadeCanvas;
    [SerializeField] private GameObject FuelCanvas;
    [SerializeField] private GameObject GemCanvas;
    [SerializeField] private GameObject CoinCanvas;
    public bool LoadFuel;
    #endregion

    #region Texts
    [SerializeField] private Button RaceButton;
    [SerializeField] private TextMeshProUGUI Txt_RaceButton;
    [SerializeField] private TextMeshProUGUI Txt_Coin;
    [SerializeField] private TextMeshProUGUI Txt_Gems;
    [SerializeField] private TextMeshProUGUI Txt_Fuel;
    #endregion

    #region GarageCanvas
    private CarStats carstat;
    [Header("Garage UI")]
    [SerializeField] private TextMeshProUGUI G_CarName;
    [SerializeField] private Image G_CarImage;
    [SerializeField] private Image G_topSpeed;
    [SerializeField] private Image G_acceleration;
    [SerializeField] private Image G_handeling;
    [SerializeField] private Image G_durability;
    [SerializeField] private Image G_Up_topSpeed;
    [SerializeField] private Image G_Up_acceleration;
    [SerializeField] private Image G_Up_handeling;
    [SerializeField] private Image G_Up_durability;
    private int selectedOption=0;
    [SerializeField] TextMeshProUGUI t_Speed;
    [SerializeField] TextMeshProUGUI t_Acceleration;
    [SerializeField] TextMeshProUGUI t_Durability;
    [SerializeField] TextMeshProUGUI t_Handeling;
    [SerializeField] Image BackGlow;
    [SerializeField] Image FrontGlow;
    [SerializeField] Button backBtn;
    #endregion

    #region New GarageCanvas
    [Header("Garage Related")]
    int selectedCarNum;
    [SerializeField] private GameObject[] Stars;
    /// <summary>
    /// Only UpdateCar applies this to the acceleration bar; GarageStatsUpdate uses maxAcceleration
    /// instead.
    /// </summary>
    [SerializeField] private float AccelerationMulConstant = 14.4f;
    /// <summary>
    /// These maxima divide the matching stat in DisplayStats, so a stat equal to its maximum fills
    /// its bar completely.
    /// </summary>
    readonly float maxSpeed=28.13f;
    readonly float maxAcceleration=5f;
    readonly float maxDurability=90f;
    readonly float maxHandeling=50f;
    [SerializeField] private Car[] ownedCars;
    /// <summary>
    /// Rebuilt by FilterCars from ownedCars for CurrentClaass; selectedCarNum indexes into it.
    /// </summary>
    [SerializeField] private Car[] currentcarArrey;
    [SerializeField] private List<Car> CurrentCarClass = new List<Car>();
    [SerializeField] private CarClass CurrentClaass;
    [SerializeField] private Button[] buttons;
    [SerializeField] private float CarClass_MinSize = 0.8f;
    [SerializeField] private float CarClass_MaxSize = 1.2f;
    [SerializeField] Color color_selected;
    [SerializeField] Color f;
    [SerializeField] Color a;
    [SerializeField] Color b;
    [SerializeField] Color c;
    [SerializeField] Color s;
    #endregion

    #region UnityFunctions
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // There's already an instance, so destroy this one.
            DestroyImmediate(this.gameObject);
        }
        // Restores selectedOption from PlayerPrefs.
        Load();
    }
    #endregion
    #region ---Canvas_Manager ---
    public void LevelCanvas(bool condition)
    {
        levelCanvas.SetActive(condition);
    }
    public void CampaignCanvas(bool condition)
    {
        campaignCanvas.SetActive(condition);
    }
    public void LoadingCanvas(bool condition)
    {
        FadeCanvas.SetActive(condition);
    }
    #endregion

    #region ---Garage_Stuff ---
    /// <summary>
    /// Reads the car by index from SpawnManager's PlayableCarList and scales each stat by 0.01, so
    /// a stat of 100 fills its bar. Acceleration is also multiplied by AccelerationMulConstant, so
    /// 5 gives 5 × 0.01 × 14.4 = 0.72.
    /// </summary>
    private void UpdateCar(int selectedOption)
    {
        carstat=SpawnManager.Instance.PlayableCarList[selectedOption].carObj.GetComponent<CarStats>();
        G_CarName.text= SpawnManager.Instance.PlayableCarList[selectedOption].carName;
        G_CarImage.sprite= SpawnManager.Instance.PlayableCarList[selectedOption].carIcon;
        G_topSpeed.fillAmount=(carstat.topSpeed)*0.01f;
        G_acceleration.fillAmount=(carstat.accleration)*0.01f* AccelerationMulConstant;
        G_handeling.fillAmount=carstat.handling*0.01f;
        G_durability.fillAmount=carstat.maxHealth*0.01f;
    }
    /// <summary>
    /// Wraps forward. With 3 cars, index 2 becomes 3 and then resets to 0. An empty array leaves
    /// the index at 0, and GarageStatsUpdate takes its no-car branch before indexing.
    /// </summary>
    public void NextOption()
    {
        selectedCarNum += 1;
        if (selectedCarNum >= currentcarArrey.Length) 
        {
            selectedCarNum = 0;
        }
        GarageStatsUpdate(selectedCarNum);
    }
    /// <summary>
    /// Wraps backward from 0 to the last index. With an empty array the index becomes -1, but
    /// GarageStatsUpdate returns through its no-car branch before using it.
    /// </summary>
    public void PrevOption()
    {
        selectedCarNum -= 1;
        if (selectedCarNum < 0)
        {
            selectedCarNum= currentcarArrey.Length - 1;
        }
        GarageStatsUpdate(selectedCarNum);
    }
    #endregion

    #region --Canvas Related Stuff--

    void Load()
    {
        // PlayerPrefs.GetInt returns 0 when the key has never been saved.
        selectedOption = PlayerPrefs.GetInt("selectedOption");
    }
    void Save()
    {
        PlayerPrefs.SetInt("selectedOption", selectedOption);
    }
    
    #endregion

    #region --Canvas Transition--
    // Simple method to transition between canvases
    public void GarageCanvas(bool Condition)
    {
        // Fades in, sets the garage canvas to Condition, then waits 1 more second before fading
        // out.
        StartCoroutine(C_Transition(garageCanvas,Condition,1, FadeCanvas,fadeEffect, "A"));
    }
    public void LoadingScreen()
    {
        // Same transition as GarageCanvas, but it always hides the garage and waits only 0.5
        // seconds before fading out.
        StartCoroutine(C_Transition(garageCanvas, false, 0.5f, FadeCanvas, fadeEffect, "A"));
    }

    public void ProfileCanvas(bool Condition)
    {
        // The first call with no assigned reference looks the canvas up by tag and caches it for
        // later calls.
        if (profileCanvas == null)
        {
            profileCanvas = GameObject.FindGameObjectWithTag("Can_Profile");
            profileCanvas.SetActive(Condition);
        }
        else
        {
            profileCanvas.SetActive(Condition);
        }
    }
    public void CommingSoonCanvas(bool Condition)
    {
        // Looked up by tag once and then cached, the same way as the profile canvas.
        if (commingSoonCanvas == null)
        {
            commingSoonCanvas = GameObject.FindGameObjectWithTag("Can_CommingSoon");
            commingSoonCanvas.SetActive(Condition);
        }
        else
        {
            commingSoonCanvas.SetActive(Condition);
        }
    }
    public void Enable_TermsAndConditionCanvas()
    {
        // Without an assigned canvas the call does nothing.
        if (termsConditionCanvas == null)
        {
            return;
        }
        termsConditionCanvas.SetActive(true);
    }
    public void Disable_TermsAndConditionCanvas()
    {
        if (termsConditionCanvas == null)
        {
            return;
        }
        termsConditionCanvas.SetActive(false);
    }

    // layering system if any old canvas is open near by the new canvas
    public void LoadCanvas(GameObject newCanvas)
    {
        if (CurrentScreen != null)
        {
            PreviousScreen = CurrentScreen;
        }
        CurrentScreen = newCanvas;
        CurrentScreen.SetActive(true);
        PreviousScreen.SetActive(false);
    }

    /// <summary>
    /// Waits 0.1 seconds, then fires the fade animator's "A" trigger.
    /// </summary>
    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(0.1f);
        fadeEffect.SetTrigger("A");
    }
    /// <summary>
    /// Runs in a fixed order: show AnimationCanvas, wait LoadingTime, set Canvas to C_Condition,
    /// wait Waittime, fire TriggerName, then wait 0.9 seconds. With the defaults used by
    /// GarageCanvas that totals 2 + 1 + 0.9 = 3.9 seconds.
    /// </summary>
    public IEnumerator C_Transition(GameObject Canvas,bool C_Condition,float Waittime,GameObject AnimationCanvas,Animator animator,string TriggerName)
    {
        AnimationCanvas.SetActive(true);
        yield return new WaitForSeconds(LoadingTime);
        Canvas.SetActive(C_Condition);
        yield return new WaitForSeconds(Waittime);
        animator.SetTrigger(TriggerName);
        yield return new WaitForSeconds(.9f);
        // Marks the level manager as loaded only after the fade has played.
        New_LevelManager.Instance.isloaded=true;
        // Cleanup always acts on fadeEffect and FadeCanvas, whatever animator and canvas were
        // passed in. It resets the fade image to white and hides the fade canvas for the next
        // transition.
        fadeEffect.StopPlayback();
        fadeEffect.GetComponentInChildren<Image>().color = Color.white;
        FadeCanvas.SetActive(false);
        StopCoroutine("C_Transition");
    }
    /// <summary>
    /// Reactivates the remembered screen, hides the current one, and makes the remembered screen
    /// current.
    /// </summary>
    public void BackButton()
    {
        if (PreviousScreen != null)
        {
            PreviousScreen.SetActive(true);
            CurrentScreen.SetActive(false);
            CurrentScreen = PreviousScreen;
        }
    }

    #endregion

    #region --- SceneLoding ---

    public void LoadScene(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
    }
    public void PlayGame()
    {
        SceneManager.LoadScene("SelectionScreen");
    }
    public void LoadNextScene()
    {
        // Loads the scene that follows the active one in build order.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void QuitGame()
    {
        Application.Quit();
    }
    public void LoadLevel()
    {
        SceneManager.LoadScene("Play");
    }
    #endregion

    #region --- New_GARAGE_UPDATE ---

    /// <summary>
    /// Scans classes in enum declaration order and stops at the first with at least one owned car.
    /// If no class has a car, OnClassBtnPressed is never called, CurrentClaass ends on the last
    /// enum value and the garage UI is left as it was.
    /// </summary>
    public void GarageUpdate()
    {
        selectedCarNum = 0;
        ownedCars = SpawnManager.Instance.GetPlayerCars(false);
        foreach (CarClass type in Enum.GetValues(typeof(CarClass)))
        {
            CurrentClaass = type;
            FilterCars();
            if(CurrentCarClass.Count > 0)
            {
                OnClassBtnPressed((int)type);
                break;
            }
        }
    }
    /// <summary>
    /// Rebuilds both the list and the array from ownedCars, so it must follow any change to
    /// CurrentClaass or ownedCars.
    /// </summary>
    private void FilterCars()
    {
        CurrentCarClass.Clear();
        foreach (Car car in ownedCars)
        {
            if (car.carClass == CurrentClaass)
            {
                CurrentCarClass.Add(car);
            }
        }
        currentcarArrey= CurrentCarClass.ToArray();
    }
    /// <summary>
    /// Tints every class button with color_selected, then gives the pressed one plain white.
    /// </summary>
    private void DeselectButtons(int i)
    {
        foreach(Button btn in buttons)
        {
            btn.GetComponent<Image>().color=color_selected;
        }
        buttons[i].GetComponent<Image>().color = Color.white;
    }
    /// <summary>
    /// Maps button index to class as 0 F, 1 C, 2 B, 3 A, 4 S. Any other index leaves CurrentClaass
    /// unchanged but still indexes buttons[i]. Selection always restarts at the first car of the
    /// class.
    /// </summary>
    public void OnClassBtnPressed(int i)
    {
        selectedCarNum = 0;
        DeselectButtons(i);
        switch (i)
        {
            case 0:
                CurrentClaass = CarClass.F;
                break;
            case 1:
                CurrentClaass = CarClass.C;
                break;
            case 2:
                CurrentClaass = CarClass.B;
                break;
            case 3:
                CurrentClaass = CarClass.A;
                break;
            case 4:
                CurrentClaass = CarClass.S;
                break;

        }
        GarageStatsUpdate(selectedCarNum);
        UpdateSizeOfTheButton(i);
    }
    /// <summary>
    /// Shrinks every class button to CarClass_MinSize and enlarges the pressed one to
    /// CarClass_MaxSize.
    /// </summary>
    private void UpdateSizeOfTheButton(int i)
    {
        foreach(Button btn in buttons)
        {
            btn.transform.localScale = Vector3.one*CarClass_MinSize;
        }
        buttons[i].transform.localScale=Vector3.one*CarClass_MaxSize;
    }
    /// <summary>
    /// Shows the first level stars, so level must not exceed the number of entries in Stars.
    /// </summary>
    private void CarStarUpdate(int level)
    {
        foreach(GameObject star in Stars)
        {
            star.SetActive(false);
        }
        for(int i = 0; i < level; i++)
        {
            Stars[i].SetActive(true);
        }

    }
    /// <summary>
    /// Reduces to Current / Max. For example, a top speed of 14.065 against 28.13 gives a
    /// half-filled bar.
    /// </summary>
    private float DisplayStats(float Max,float Current)
    {
        return (Current * 100f / Max)*0.01f;
    }
    /// <summary>
    /// Used when the class has no cars: texts show "?" and every bar is empty.
    /// </summary>
    private void CarStatsAtZero()
    {
        t_Speed.text = "?";
        t_Durability.text = "?";
        t_Handeling.text = "?";
        t_Acceleration.text = "?";
        G_topSpeed.fillAmount= 0;
        G_acceleration.fillAmount= 0;
        G_handeling.fillAmount= 0;
        G_durability.fillAmount= 0;
    }
    /// <summary>
    /// Refilters before anything else, so the index refers to the array for the current class. It
    /// then refreshes the fuel-dependent race button, the back button and the currency texts. With
    /// no car it blanks the display and returns; otherwise it flags car i and shows its stats for
    /// its current level.
    /// </summary>
    private void GarageStatsUpdate(int i)
    {
        FilterCars();
        if (Txt_RaceButton != null && RaceButton!=null)
        {
            // With less than 1 fuel the race button reads "Fuel 0" and is disabled.
            if(GameDataManager.instance.DataHolder.data.fuel_left < 1)
            {
                Txt_RaceButton.text = "Fuel 0";
                RaceButton.interactable = false;
            }
            else
            {
                Txt_RaceButton.text = "RACE";
                RaceButton.interactable = true;
            }
            
        }
        if (backBtn != null)
        {
            // The back button is enabled only while fuel is below 1.
            backBtn.interactable = GameDataManager.instance.DataHolder.data.fuel_left < 1;
        }
        if(Txt_Coin != null)
        {
            Txt_Coin.text = GameDataManager.instance.DataHolder.data.currency.coins.ToString();
        }
        if (Txt_Gems != null)
        {
            Txt_Gems.text=GameDataManager.instance.DataHolder.data.currency.gems.ToString();
        }
        if (Txt_Fuel != null)
        {
            Txt_Fuel.text = GameDataManager.instance.DataHolder.data.fuel_left.ToString();
        }
        if (currentcarArrey.Length < 1)
        {
            Debug.Log("You Don't have a car.");
            FrontGlow.color = Color.black;
            BackGlow.color= Color.black;
            G_CarName.text = "";
            CarStatsAtZero();
            RaceButton.interactable=false;
            G_CarImage.color = Color.black;
            foreach(GameObject star in Stars)
            {
                star.SetActive(false);
            }
            return;
        }
        else
        {
            G_CarImage.color = Color.white;
        }
        // Clears every flag first, so GetSelectedPlayerCar finds exactly this car.
        foreach (Car car in currentcarArrey)
        {
            car.SelectedCar=false;
        }
        currentcarArrey[i].SelectedCar = true;

        Carstat SelectedCarStats = new Carstat();
        Car SelectedCar = currentcarArrey[i];
        SelectedCar.SelectedCar = true;
        Carstat carStat = SelectedCar.carstatsHolder.level[SelectedCar.CarLevel];
        Carstat nextCarStat;
        // The next level is read only below level 5, so level + 1 stays within the levels it
        // reads.
        if(SelectedCar.CarLevel<5)
            nextCarStat= SelectedCar.carstatsHolder.level[SelectedCar.CarLevel+1];
        CarStarUpdate(SelectedCar.CarLevel);

        G_CarName.text = SelectedCar.carName;
        G_CarImage.sprite = SelectedCar.carIcon;
        G_topSpeed.fillAmount = DisplayStats(maxSpeed,carStat.topSpeed);
        G_acceleration.fillAmount = DisplayStats(maxAcceleration, carStat.accleration);
        G_handeling.fillAmount = DisplayStats(maxHandeling, carStat.handling);
        G_durability.fillAmount = DisplayStats(maxDurability, carStat.maxHealth);
        CarGlowSetter(SelectedCar.carClass);
        // Shown value is topSpeed × 7.2, rounded. A top speed of 28.13 gives 202.536, shown as
        // 203.
        int speed = Mathf.RoundToInt(carStat.topSpeed* 7.2f);
        t_Speed.text = speed.ToString();
        t_Durability.text = carStat.maxHealth.ToString();
        t_Handeling.text = carStat.handling.ToString();
        // Shown value is acceleration × 14.4, rounded. An acceleration of 5 shows as 72.
        int acceleration = Mathf.RoundToInt((carStat.accleration) * 7.2f * 2f);
        t_Acceleration.text = acceleration.ToString();
    }
    /// <summary>
    /// Sets both glow images to the colour for the class; an unmatched class leaves the glow
    /// unchanged.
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
            default: break;
        }
    }
    private void SetColor(Color color)
    {
        BackGlow.color=color;
        FrontGlow.color=color;
    }
    /// <summary>
    /// Returns the playerCar reference of the car flagged by GarageStatsUpdate, or null when no car
    /// in the current array is flagged.
    /// </summary>
    public AssetReference GetSelectedPlayerCar()
    {
        foreach(Car car in currentcarArrey)
        {
            if(car.SelectedCar)
            {
                return car.playerCar;
            }
        }
        return null;
    }
    #endregion

    #region --Fuel Update--
    public void FuelDeduct()
    {
        // Fuel is deducted by GameDataManager; this method only forwards the call.
        GameDataManager.instance.DeductFuel();
    }
    public void FuelCanvasManager(bool condition)
    {
        FuelCanvas.SetActive(condition);
    }
    #endregion
}
