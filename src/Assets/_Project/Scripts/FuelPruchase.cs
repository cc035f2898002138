/*
 * Runs the fuel shop. On Start it downloads the fuel catalogue, fills the price and quantity
 * labels, and turns on one purchase button per fuel entry. DataHolder is the state that parsing,
 * label filling and button setup share, so the UI methods run only after parsing succeeds and the
 * fuels array exists. A button click shows the gear loading screen and sends an authorised GET
 * that buys fuel for the current user. The HTTP status decides which message is shown, a 201
 * refreshes the UI through GameDataManager, and the loading screen is hidden afterwards.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;

public class FuelPruchase : MonoBehaviour
{
    [SerializeField] private string getFuelAPI;
    /// <summary>
    /// Labels are matched to fuels by index, and each array must have at least as many entries as
    /// the response has fuels.
    /// </summary>
    [SerializeField] private TMP_Text[] fuel_price;
    [SerializeField] private TMP_Text[] fuel_quantity;
    /// <summary>
    /// Overwritten by each successful parse, and both UI methods read fuels from it by index.
    /// </summary>
    public FuelData DataHolder;
    [SerializeField] private Button[] purchaseButtons;

    private void Start()
    {
        StartCoroutine(GetAllFuel(getFuelAPI));
    }

    IEnumerator GetAllFuel(string url)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();
        Debug.Log("Get Fuel Webrequest Sent");

        // Needs both a Success result and status 200, so any other 2xx code is logged as a
        // failure.
        if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
        {
            Debug.Log("Received: " + webRequest.downloadHandler.text);
            try
            {
                DataHolder = JsonConvert.DeserializeObject<FuelData>(webRequest.downloadHandler.text);
            }
            catch (System.Exception e)
            {
                Debug.LogError("JSON Parsing failed: " + e.Message);
                yield break; // Exit if parsing fails
            }

            // A JSON null body makes Newtonsoft return null, and a response with no fuels key
            // leaves the array null; either case stops here before any UI is touched.
            if (DataHolder == null || DataHolder.fuels == null)
            {
                Debug.LogError("DataHolder or fuel array is null after parsing.");
                yield break; // Exit if data is null
            }

            // Buttons are still set up when UpdateFuelShopUI returns early on a count mismatch,
            // because that method only exits itself.
            UpdateFuelShopUI();
            SetupPurchaseButtons(); // Setup buttons after updating UI
        }
        else
        {
            Debug.LogError($"Error fetching data: {webRequest.error}, HTTP Status: {webRequest.responseCode}");
        }
    }

    private void UpdateFuelShopUI()
    {
        int fuelCount = DataHolder.fuels.Length;
        // One short array cancels every label update, while longer arrays are fine and their extra
        // labels keep their old text.
        if (fuel_price.Length < fuelCount || fuel_quantity.Length < fuelCount)
        {
            Debug.LogError("Fuel data mismatch with UI elements count.");
            return; // Exit if there's a mismatch in data array sizes
        }

        for (int i = 0; i < fuelCount; i++)
        {
            if (fuel_price[i] != null && fuel_quantity[i] != null)
            {
                // No space goes before the unit, so an amount of 50 and a quantity of 10 show as
                // "50Gems" and "10Fuel".
                fuel_price[i].text = DataHolder.fuels[i].amount.ToString() + "Gems";
                fuel_quantity[i].text = DataHolder.fuels[i].quantity.ToString() + "Fuel";
            }
            else
            {
                Debug.LogError("One of the UI Text elements is not assigned in the Inspector.");
            }
        }
    }

    private void SetupPurchaseButtons()
    {
        if (DataHolder == null || DataHolder.fuels == null)
        {
            Debug.LogError("DataHolder or gems array is null");
            return;
        }
        // Every button gets the same handler and no fuel index is passed, so the purchase request
        // carries only the user ID.
        for (int i = 0; i < DataHolder.fuels.Length; i++) // Iterate through fuels
        {
            // Fuel entries past the end of the button array only log an error, and buttons past
            // the fuel count keep their current active state.
            if (i < purchaseButtons.Length && purchaseButtons[i] != null)
            {
                purchaseButtons[i].gameObject.SetActive(true); // Ensure each button is active
                purchaseButtons[i].onClick.RemoveAllListeners(); // Clear previous listeners

                // Directly bind each button to the generic method without using a local variable
                purchaseButtons[i].onClick.AddListener(() => OnPurchaseFuelButtonClicked());
            }
            else
            {
                Debug.LogError("Purchase button array is not properly set up or has null entries.");
            }
        }
    }

    public void OnPurchaseFuelButtonClicked()
    {
        if (LoadingCanvas.Instance != null)
        {
            LoadingCanvas.Instance.EnableGearLoadingScreen();
        }

        // Needs GameDataManager's profile data to be loaded, because its _id is read here without
        // a null check.
        string userID = GameDataManager.instance.DataHolder.data._id;
        StartCoroutine(VerifyPurchaseAndAddFuel(userID));
    }
    IEnumerator VerifyPurchaseAndAddFuel(string userID)
    {
        Debug.Log(userID);
        string verificationUrl = "https://game-api.example/api/private/v0/buy-fuel/" + userID;
        UnityWebRequest webRequest = UnityWebRequest.Get(verificationUrl);
        webRequest.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
        yield return webRequest.SendWebRequest();

        // Only a ConnectionError skips the switch, so HTTP error results such as 409 or 404 still
        // reach it and get their own messages.
        if (webRequest.result != UnityWebRequest.Result.ConnectionError)
        {
            // Handling responses based on the HTTP status code
            switch (webRequest.responseCode)
            {
                case 201:
                    Debug.Log("Fuel Purchased Successfully");
                    MessageManager.Instance.ShowMessage("Fuel added in returns of gems.");
                    // Only a 201 refreshes the UI; a 200 falls to the default case and reports an
                    // unknown error.
                    Refresh();
                    break;
                case 409:
                    Debug.LogError("Max fuel reached or not enough gems");
                    MessageManager.Instance.ShowMessage("Max fuel reached or you don't have enough gems.");
                    break;
                case 400:
                    Debug.LogError("Error adding fuel");
                    MessageManager.Instance.ShowMessage("An error occurred while adding fuel.");
                    break;
                case 404:
                    Debug.LogError("User not found");
                    MessageManager.Instance.ShowMessage("User not found.");
                    break;
                default:
                    Debug.LogError("Unknown error");
                    MessageManager.Instance.ShowMessage("An unknown error occurred.");
                    break;
            }
        }
        else
        {
            Debug.LogError($"Error Adding Fuel: {webRequest.error} HTTP Status: {webRequest.responseCode}");
            MessageManager.Instance.ShowMessage("Network error. Please try again.");
        }

        // Runs after every branch above and hides the loading screen that was turned on at the
        // click.
        if (LoadingCanvas.Instance != null)
        {
            LoadingCanvas.Instance.DisableAllLoadingScreens();
        }
    }

    public void Refresh()
    {
        GameDataManager.instance.RefreshUI();
    }
}

/// <summary>
/// Shape of the catalogue JSON; Newtonsoft fills these public fields by matching key names.
/// </summary>
[System.Serializable]
public class FuelData
{
    public int status;
    public bool success;
    public Fuels[] fuels;
}

public class Fuels
{
    public string _id, name, image_url, game_currency, currency;
    public int quantity;
    public float amount;
    public bool display;
}
