/*
 * Drives a car selection screen around one index, saved in PlayerPrefs under selectedOption. That
 * index picks which CarDB entry's icon and name are shown and which of carObjects is active. Next
 * and previous wrap around using carDB.carCount, then refresh the display, swap the active object
 * and save. Stat bars are resized only when isCarSelected is set, reading carStats at the same
 * index. carObjects therefore needs an entry for every database index, as does carStats when that
 * flag is on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CarManager : MonoBehaviour
{
    [Header("Car Stats")]
    [SerializeField] List<CarStats> carStats = new List<CarStats>();

    [Header("Car Objects")]
    [SerializeField] List<GameObject> carObjects = new List<GameObject>();

    [SerializeField] CarDB carDB;
    [SerializeField] TextMeshProUGUI carNameText;
    [SerializeField] SpriteRenderer selectedCarSprite;

    [Header("UI Elements")]
    [SerializeField] private Image topSpeedUI;
    [SerializeField] private Image accelerationUI;
    [SerializeField] private Image handlingUI;
    [SerializeField] private Image durabilityUI;

    int index;
    [SerializeField] private bool isCarSelected;
    int selectedOption;
    GameObject currentObject;

    private void Awake()
    {
        // Awake runs while selectedOption is still 0, so the first object is shown before Start
        // loads the saved choice.
        SetCurrentObject();
    }


    void Start()
    {
        if (!PlayerPrefs.HasKey("selectedOption"))
        {
            selectedOption = 0;
        }
        else
        {
            Load();
        }

        UpdateCar(selectedOption);

        // Called again after loading so the saved index replaces the object activated in Awake,
        // which is deactivated first.
        SetCurrentObject();
    }

    #region DisplayStatsMethods
    private void DisplayCarStatsUI()
    {
        // Each stat divided by 100 becomes a fraction of the parent's width for the bar's right
        // anchor; e.g. a topSpeed of 75 puts anchorMax x at 0.75.
        float topSpeed = carStats[index].topSpeed / 100f;
        float acceleration = carStats[index].accleration / 100f;
        float handling = carStats[index].handling / 100f;
        float durability = carStats[index].maxHealth / 100f;

        topSpeedUI.rectTransform.anchorMax = new Vector2(topSpeed, 1);
        accelerationUI.rectTransform.anchorMax = new Vector2(acceleration, 1);
        handlingUI.rectTransform.anchorMax = new Vector2(handling, 1);
        durabilityUI.rectTransform.anchorMax = new Vector2(durability, 1);

        topSpeedUI.rectTransform.right = new Vector3(0, 0, 0);
        accelerationUI.rectTransform.right = new Vector3(0, 0, 0);
        handlingUI.rectTransform.right = new Vector3(0, 0, 0);
        durabilityUI.rectTransform.right = new Vector3(0, 0, 0);
    }
    #endregion

    private void UpdateCar(int selectedOption)
    {
        CarSelection car = carDB.GetSelectedCar(selectedOption);

        selectedCarSprite.sprite = car.carIcon;
        carNameText.text = car.carName;

    }

    void SetCurrentObject()
    {
        if (currentObject != null)
        {
            currentObject.SetActive(false);
        }

        // index mirrors selectedOption so the stats lookup uses the same position as the shown
        // object.
        index = selectedOption;
        currentObject = carObjects[index];
        currentObject.SetActive(true);

        if(isCarSelected)
        {
            DisplayCarStatsUI();
        }
    }

    public void NextOption()
    {
        selectedOption++;

        // Going past the last entry wraps to 0; e.g. with 3 cars, 2 becomes 3 and then 0.
        if (selectedOption >= carDB.carCount)
        {
            selectedOption = 0;
        }

        UpdateCar(selectedOption);

        SetCurrentObject();

        Save();
    }

    public void PrevOption() 
    {
        selectedOption--;

        if(selectedOption < 0)
        {
            // From 0 this wraps to the last entry; e.g. with 3 cars, -1 becomes 2.
            selectedOption = carDB.carCount - 1;
        }

        UpdateCar(selectedOption);

        SetCurrentObject();

        Save();
    }

    private void Load()
    {
        // The stored value is used as is, with no range check against the current database size.
        selectedOption = PlayerPrefs.GetInt("selectedOption");
    }

    private void Save()
    {
        PlayerPrefs.SetInt("selectedOption", selectedOption);
    }
}
