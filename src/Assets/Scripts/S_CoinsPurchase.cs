/*
 * Builds the coin shop. On start it fetches the pack list from a configured endpoint, deserializes
 * it into DataHolder, fills the price and quantity labels and wires one buy button per pack. A buy
 * button opens a confirmation panel whose Yes button posts the pack name with the user's bearer
 * token. On a 201 reply it shows a message and refreshes the shared UI. Each button handler reads
 * its pack name from DataHolder when it is clicked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro; // Using TMP for text display
using UnityEngine.UI; // Using UI elements for creating buttons
using System;

public class CoinsPurchase : MonoBehaviour
{
    [SerializeField] private string getCoinsAPI;
    public CoinsData DataHolder;
   
    [SerializeField] private TMP_Text[] coin_prices;
    [SerializeField] private TMP_Text[] coin_quantity;
    [SerializeField] private Button[] purchaseButtons;

    [SerializeField] private GameObject confirmationPanel;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    // Start is called before the first frame update

    void Start()
    {
        StartCoroutine(GetCoinsData(getCoinsAPI));
        Debug.Log("Get Request Sent");
    }

    // IEnumerator to make a GET request
    IEnumerator GetCoinsData(string url)
    {

        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            
            yield return webRequest.SendWebRequest();

            // Requires both transport success and exactly 200; any other success code is logged as
            // an error and the labels and buttons are left untouched.
            if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
            {
                // Debugging the raw JSON string
                Debug.Log("Received: " + webRequest.downloadHandler.text);

                // Deserialize the JSON string to the CoinsData object
                try
                {
                    // Newtonsoft matches JSON keys to the CoinsData and Coins field names without
                    // regard to case, so the label code depends on those names.
                    DataHolder = Newtonsoft.Json.JsonConvert.DeserializeObject<CoinsData>(webRequest.downloadHandler.text);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("JSON Parsing failed: " + e.Message);
                    // A parse failure ends the coroutine early; the assignment never runs, so
                    // DataHolder keeps its earlier value.
                    yield break;
                }

                // Ensure that DataHolder is not null
                if (DataHolder == null || DataHolder.coins_data == null)
                {
                    Debug.LogError("DataHolder or coins array is null after parsing.");
                    yield break;
                }

                // To Update Coin Shop UI
                UpdateCoinShopUI();

                // Set up buttons for purchasing
                SetupPurchaseButtons();
            }
            else
            {
                // Handle network or HTTP errors
                Debug.LogError("Error fetching data: " + webRequest.error + ", HTTP Status: " + webRequest.responseCode);
            }
        }
    }

    void UpdateCoinShopUI()
    {
        int numberOfCoins = DataHolder.coins_data.Length;
        // Check if UI elements match the data length
        if (coin_prices.Length < numberOfCoins || coin_quantity.Length < numberOfCoins)
        {
            Debug.LogError("Gem data mismatch with UI elements count.");
            return;
        }

        for (int i = 0; i < numberOfCoins; i++)
        {
            // Set UI elements to show gem data
            if (coin_prices[i] != null && coin_quantity[i] != null)
            {
                // Example: a pack with amount 50 and quantity 1000 shows "50 Gems" as its price
                // and "1000 Coins" as its quantity.
                coin_prices[i].text = DataHolder.coins_data[i].amount.ToString() + " Gems";
                coin_quantity[i].text = DataHolder.coins_data[i].quantity.ToString() + " Coins";

            }
            else
            {
                Debug.LogError("One of the UI Text elements is not assigned in the Inspector.");
            }
        }
    }

    void SetupPurchaseButtons()
    {
        if (DataHolder == null || DataHolder.coins_data == null)
        {
            Debug.LogError("DataHolder or coins array is null");
            return;
        }

        for (int i = 0; i < DataHolder.coins_data.Length; i++)
        {
            // Packs beyond the number of buttons get no button; buttons beyond the number of packs
            // are left as they are.
            if (i < purchaseButtons.Length && purchaseButtons[i] != null)
            {
                // Ensure the buttons are visible
                purchaseButtons[i].gameObject.SetActive(true);
                // Assign a button event
                purchaseButtons[i].onClick.RemoveAllListeners();
                // A fresh copy for each iteration, so each lambda reads its own pack and not the
                // loop's final i.
                int index = i;
                purchaseButtons[i].onClick.AddListener(() => OnBuyCoinsClicked(DataHolder.coins_data[index].name));
            }
        }
    }

    public void OnBuyCoinsClicked(string coinPackName)
    {
        confirmationPanel.SetActive(true);

        // Listeners are replaced on every click, so Yes confirms only the most recently chosen
        // pack.
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => ConfirmPurchase(coinPackName));

        noButton.onClick.RemoveAllListeners();
        noButton.onClick.AddListener(() => confirmationPanel.SetActive(false));
    }

    private void ConfirmPurchase(string coinPackName)
    {
        confirmationPanel.SetActive(false);
        if (LoadingCanvas.Instance != null)
        {
            LoadingCanvas.Instance.EnableGearLoadingScreen();
        }

        // Needs GameDataManager to already hold the logged-in user's data; the id becomes the last
        // segment of the purchase URL.
        string userID = GameDataManager.instance.DataHolder.data._id;
        StartCoroutine(VerifyPurchaseAndAddCoins(coinPackName , userID));
       
    }

    IEnumerator VerifyPurchaseAndAddCoins(string coinPackName, string userID)
    {
        
        string verifyPurchaseUrl = $"https://backend.example/api/private/v0/buy-coins-with-gem/{userID}";

        WWWForm form = new WWWForm();
        form.AddField("coin_pack", coinPackName);

        UnityWebRequest webRequest = UnityWebRequest.Post(verifyPurchaseUrl, form);
        webRequest.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
        yield return webRequest.SendWebRequest();
        // Only 201 counts as a completed purchase; a 200 reply is logged as an error.
        if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 201)
        {
            Debug.Log("Coins Purchased Successfully");
            MessageManager.Instance.ShowMessage("Coins Purchased Successfully");
            Refresh();
        }
        else
        {
            Debug.LogError("Error Adding Coins : " + webRequest.error + "HTTP Status : " + webRequest.responseCode);
        }
        // Runs on both outcomes, so the loading screen opened in ConfirmPurchase closes either
        // way.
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
