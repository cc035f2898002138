/*
 * Runs the gem shop. On Start it downloads the gem pack catalogue, fills the price and quantity
 * labels, and binds each purchase button to its pack's name. A click opens a Yes/No confirmation
 * panel. Yes hides the panel, shows the gear loading screen, opens an external payment page for
 * that pack and user, and starts a verification coroutine. That coroutine waits a fixed ten
 * seconds, then posts the user ID with the bearer token to the add-gems endpoint. On a 200 it
 * shows a success message and refreshes the UI, and it hides the loading screen either way.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using UnityEngine.SceneManagement;

public class GemPurchase : MonoBehaviour
{
    [SerializeField] private string getGemsAPI;
    [SerializeField] private TMP_Text[] gem_prices;
    [SerializeField] private TMP_Text[] gem_quantity;
    [SerializeField] private Button[] purchaseButtons;
    [SerializeField] private GameObject confirmationPanel;
    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;

    public GemsData DataHolder;

    private void Start()
    {
        StartCoroutine(GetAllGems(getGemsAPI));
    }

    IEnumerator GetAllGems(string url)
    {
        // The using block disposes the request, including on the yield break exits below, because
        // iterator exits still run the dispose.
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
            {
                Debug.Log("Received: " + webRequest.downloadHandler.text);
                try
                {
                    DataHolder = JsonConvert.DeserializeObject<GemsData>(webRequest.downloadHandler.text);
                }
                catch (System.Exception e)
                {
                    Debug.LogError("JSON Parsing failed: " + e.Message);
                    yield break; // stop coroutine if parsing fails
                }

                // A null body or a missing gems key stops here, before any label or button is
                // touched.
                if (DataHolder == null || DataHolder.gems == null)
                {
                    Debug.LogError("DataHolder or gems array is null after parsing.");
                    yield break; // stop coroutine if data is null
                }

                UpdateGemShopUI();
                SetupPurchaseButtons();
            }
            else
            {
                Debug.LogError($"Error fetching data: {webRequest.error}, HTTP Status: {webRequest.responseCode}");
            }
        }
    }

    private void UpdateGemShopUI()
    {
        int gemCount = DataHolder.gems.Length;
        // Any short label array cancels every label update, but SetupPurchaseButtons still runs
        // afterwards in GetAllGems.
        if (gem_prices.Length < gemCount || gem_quantity.Length < gemCount)
        {
            Debug.LogError("Gem data mismatch with UI elements count.");
            return; // Exit if there's a mismatch in data array sizes
        }

        for (int i = 0; i < gemCount; i++)
        {
            if (gem_prices[i] != null && gem_quantity[i] != null)
            {
                // An amount of 100 with a quantity of 500 shows as "100 INR" and "500 Gems".
                gem_prices[i].text = DataHolder.gems[i].amount.ToString() + " INR";
                gem_quantity[i].text = DataHolder.gems[i].quantity.ToString() + " Gems";
            }
            else
            {
                Debug.LogError("One of the UI Text elements is not assigned in the Inspector.");
            }
        }
    }

    private void SetupPurchaseButtons()
    {
        if (DataHolder == null || DataHolder.gems == null)
        {
            Debug.LogError("DataHolder or gems array is null");
            return;
        }

        for (int i = 0; i < DataHolder.gems.Length; i++) // Iterate through gems
        {
            // Gems past the end of the button array only log an error, and buttons past the gem
            // count keep their current active state.
            if (i < purchaseButtons.Length && purchaseButtons[i] != null)
            {
                purchaseButtons[i].gameObject.SetActive(true); // Ensure each button is active
                purchaseButtons[i].onClick.RemoveAllListeners(); // Clear previous listeners

                // Local variable to capture the correct index in the closure
                int index = i;
                // The pack name is read from DataHolder when the button is clicked, not now, so a
                // later reparse changes which name is used.
                purchaseButtons[i].onClick.AddListener(() => OnPurchaseButtonClicked(DataHolder.gems[index].name));
            }
            else
            {
                Debug.LogError("Purchase button array is not properly set up or has null entries.");
            }
        }
    }


    /// <summary>
    /// Clearing the Yes and No listeners first means only the most recently clicked pack is
    /// confirmed, and repeated clicks don't stack handlers.
    /// </summary>
    public void OnPurchaseButtonClicked(string gemPackName)
    {
        // Show the confirmation panel
        confirmationPanel.SetActive(true);

        // Set up Yes/No button functionality
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() => ConfirmPurchase(gemPackName));

        noButton.onClick.RemoveAllListeners();
        // No only hides the panel and sends no request.
        noButton.onClick.AddListener(() => confirmationPanel.SetActive(false));
    }

    private void ConfirmPurchase(string gemPackName)
    {
        confirmationPanel.SetActive(false); // Hide confirmation panel

        // Show loading screen
        if (LoadingCanvas.Instance != null)
        {
            LoadingCanvas.Instance.EnableGearLoadingScreen();
        }

        // Needs GameDataManager's profile data to be loaded; the same _id goes into the payment
        // page query and into the verification form.
        string userID = GameDataManager.instance.DataHolder.data._id;
        // The pack name becomes a path segment and the user ID the userid query value.
        string paymentUrl = $"https://payment.example/{gemPackName}?userid={userID}";
        Debug.Log($"Opening payment URL for {gemPackName}: {paymentUrl}");
        // OpenURL hands the page to the platform and returns at once, so verification is scheduled
        // without waiting for the player to pay.
        Application.OpenURL(paymentUrl);

        StartCoroutine(VerifyPurchaseAndAddGems(gemPackName, userID));
    }

    IEnumerator VerifyPurchaseAndAddGems(string gemPackName, string userID)
    {
        // Wait for some time to allow payment processing
        yield return new WaitForSeconds(10);

        // Verification request
        WWWForm form = new WWWForm();
        form.AddField("user_id", userID);

        // The endpoint comes from Link_AddJemsToUser, which joins MainServer and
        // Post_AddJemsToUser.
        using (UnityWebRequest webRequest = UnityWebRequest.Post(GameDataManager.instance.Link.Link_AddJemsToUser(), form))
        {
            webRequest.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());

            yield return webRequest.SendWebRequest();

            // Any status other than 200, including other 2xx codes, only logs an error, and the
            // player sees no message.
            if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
            {
                Debug.Log("Gems Purchased Successfully and added to the account!");
                MessageManager.Instance.ShowMessage("Gem Purchased Successfully");
                Refresh();
            }
            else
            {
                Debug.LogError($"Error adding gems: {webRequest.error}, HTTP Status: {webRequest.responseCode}");
            }
        }

        // Hide loading screen after processing
        if (LoadingCanvas.Instance != null)
        {
            // Reached on success and failure alike, after the using block has disposed the
            // request.
            LoadingCanvas.Instance.DisableAllLoadingScreens();
        }
    }

    public void Refresh()
    {
        GameDataManager.instance.RefreshUI();
    }
}



/// <summary>
/// Shape of the gem catalogue JSON; Newtonsoft fills these public fields by matching key names.
/// </summary>
[System.Serializable]
public class GemsData
{
    public int status;
    public bool success;
    public Gem[] gems;
}

public class Gem
{
    public string _id, name, paymentUrl, image_url, game_currency, currency;
    public int quantity;
    public float amount;
    public bool display, created_in_unity, needs_update;
}
