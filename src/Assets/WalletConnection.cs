/*
 * Logs the player in with a Google or Apple account through the Thirdweb SDK, then registers the
 * resulting wallet address with the game server. Login connects an in-app wallet, upgrades it to a
 * gas-sponsored smart wallet, raises OnLoggedIn and posts the in-app wallet's address. A
 * successful server reply is saved to PlayerPrefs and pushed into GameDataManager, after which the
 * tutorial starts and this login object is hidden. The loading screen is shown during the process
 * and hidden in a finally block whatever the outcome.
 */
using Thirdweb;
using UnityEngine;
using TMPro;
using Thirdweb.Unity;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Threading.Tasks;
using UnityEngine.Events;
using System;
using System.Collections.Generic;

public class WalletConnection : MonoBehaviour
{
    private IThirdwebWallet Wallet { get; set; }
    private string Address { get; set; }
     public UnityEvent<string> OnLoggedIn;

    [SerializeField]
    private string apiEndPointURL;
    private string responseMessage;
    public LinkContainer Link;
   

    [SerializeField]
    private TMP_Text statusText;

    private void Start()
    {
        ThirdwebManager.Instance.Initialize();
    }

    /// <summary>
    /// This is async void so a UI button can call it; Login catches exceptions itself.
    /// </summary>
    public async void GoogleLogin()
    {
        await Login(AuthProvider.Google, WalletProvider.InAppWallet);
    }

    public async void AppleLogin()
    {
        await Login(AuthProvider.Apple, WalletProvider.InAppWallet);
    }


    private async Task Login(AuthProvider authProvider, WalletProvider walletProvider)
    {
        try
        {
            LoadingCanvas.Instance.EnableGearLoadingScreen();
            var walletOptions = new WalletOptions(
                walletProvider,
                80002,
                new InAppWalletOptions(null, null, authProvider)
            );
            // Any failure from here onward jumps to the catch, which leaves this object visible
            // and writes an error to statusText.
            Wallet = await ThirdwebManager.Instance.ConnectWallet(walletOptions);
            UnityEngine.Debug.Log("Wallet connected.");

            string originalThirdwebAddress = await Wallet.GetAddress();

            var smartWalletOptions = new SmartWalletOptions(
                sponsorGas: true
            );

            var connectedSmartWallet = await ThirdwebManager.Instance.UpgradeToSmartWallet(
                personalWallet: Wallet,
                chainId: 80002,
                smartWalletOptions: smartWalletOptions
            );

            string smartWalletAddress = await connectedSmartWallet.GetAddress();

            // The in-app wallet's address, not the smart wallet's, is what OnLoggedIn and the
            // server receive.
            OnLoggedIn?.Invoke(originalThirdwebAddress);
            // This is awaited so a server failure throws into the catch below and the tutorial is
            // not started.
            await PostWalletAddressToServer(originalThirdwebAddress);
            FindAnyObjectByType<EnableOrDisableTutorial>().ActivateTutorial();
            this.gameObject.SetActive(false);
        }
        catch (Exception e)
        {
            HandleLoginError(e, $"{authProvider} Login failed");
        }
        finally
        {
            // Runs after success or failure, and also closes the screen that
            // PostWalletAddressToServer opened again.
            LoadingCanvas.Instance.DisableAllLoadingScreens();
            UnityEngine.Debug.Log("Loading screen disabled.");
        }
    }

    private void HandleLoginError(Exception e, string errorMessage)
    {
        UnityEngine.Debug.LogError(errorMessage + ": " + e.Message);
        statusText.text = errorMessage + ". Please try again.";
    }

    private async Task PostWalletAddressToServer(string walletAddress)
    {
        LoadingCanvas.Instance.EnableGearLoadingScreen();

        Dictionary<string, string> formData = new Dictionary<string, string>
        {
            { "address", walletAddress }
        };
          
        string url = "https://backend.example/api/public/v0/login-with-thirdweb";


        // The dictionary overload of Post sends the address as a form field named "address".
        UnityWebRequest webRequest = UnityWebRequest.Post(url, formData);

        try
        {
            UnityWebRequest completedRequest = await SendWebRequestAsync(webRequest);

            // Result.Success already rules out HTTP error codes, so the status check below only
            // separates 200 and 201 from other success codes.
            if (completedRequest.result == UnityWebRequest.Result.Success)
            {
                long statusCode = webRequest.responseCode;
                string responseText = webRequest.downloadHandler.text;
               
                if (statusCode == 200 || statusCode == 201)
                {
                    // JsonUtility fills PlayerData_Req by field name; fields missing from the body
                    // keep their default values.
                    var playerData = JsonUtility.FromJson<PlayerData_Req>(responseText);

                    SaveUserData(walletAddress, playerData);
                    this.gameObject.SetActive(false);
                }
                else
                {
                    LoadingCanvas.Instance.DisableAllLoadingScreens();
                    throw new Exception("Failed to send wallet address: " + completedRequest.error);
                }
            }
            else
            {
                throw new Exception("Request failed: " + completedRequest.error);
            }
        }
        finally
        {
            // Disposed in finally whether the request succeeded or threw, after the response has
            // been read.
            webRequest?.Dispose();
        }
    }

    /// <summary>
    /// Stores the session in PlayerPrefs (wallet, name, token, ids and a Loaded flag of 1) and then
    /// pushes it into the live managers.
    /// </summary>
    private void SaveUserData(string walletAddress, PlayerData_Req userData)
    {
        PlayerPrefs.SetString("WalletAddress", walletAddress);
        PlayerPrefs.SetString("UserName", userData.data.username);
        PlayerPrefs.SetString("Token", userData.access_token);
        PlayerPrefs.SetString("UserId", userData.data._id);
        PlayerPrefs.SetString("UserProgressId", userData.data.user_progress_id);
        PlayerPrefs.SetInt("Loaded", 1);
        // Save writes the preferences to disk now instead of waiting for the application to quit.
        PlayerPrefs.Save();
        GameDataManager.instance.SetToken(userData.access_token);
        // DataHolder is assigned before the calls below, and the profile image call reads its
        // img_url straight back from it.
        GameDataManager.instance.DataHolder = userData;
        New_LevelManager.Instance.ReqPlayerLevelData();
        GameDataManager.instance.DownloadProfileImage(GameDataManager.instance.DataHolder.data.img_url);
        GameDataManager.instance.PlayerDataUpdate();
        GameDataManager.instance.RefreshUI();
    }

    private Task<UnityWebRequest> SendWebRequestAsync(UnityWebRequest request)
    {
        var tcs = new TaskCompletionSource<UnityWebRequest>();
        // Bridges Unity's completed event to a Task. The result is set whether or not the request
        // succeeded, so callers must check its result field.
        request.SendWebRequest().completed += asyncOperation =>
        {
            tcs.SetResult(request);
        };
        return tcs.Task;
    }

  
}
