/*
 * Keeps one persistent manager for the signed-in player's session. It restores the saved
 * credentials from PlayerPrefs and fetches the profile, fuel and owned-car data over authorised
 * web requests. Results go into the shared DataHolder and nftCars fields, which other scene
 * objects read. Most public methods only start a coroutine and return at once. Each request reads
 * the bearer token from PlayerPrefs through GetToken. Profile fetches end by raising OnRefreshUi,
 * so subscribers redraw once the data has arrived rather than when the public method returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Serialization;
using UnityEngine.UI;


public class GameDataManager : MonoBehaviour
{
    // delegates and events
    public delegate void RefreshUi();

    public delegate void SetProfileImageCallback(Texture2D texture);

    // public References
    public static GameDataManager instance;
    /// <summary>
    /// Assigned from outside; nothing in this class invokes it.
    /// </summary>
    public SetProfileImageCallback SetProfileImageDelegate;
    /// <summary>
    /// Set true after any owned-car response is parsed. It is never reset to false here.
    /// </summary>
    public bool Loaded;
    /// <summary>
    /// Supplies the base endpoints. Some of them get the user id appended as a path suffix.
    /// </summary>
    public LinkContainer Link;
    /// <summary>
    /// Holds the current player record. GetUserData replaces the whole object with each profile
    /// response, so references held elsewhere can go stale.
    /// </summary>
    public PlayerData_Req DataHolder;
    /// <summary>
    /// Set only by the garage request. It becomes true only after a 200 response has been parsed.
    /// </summary>
    public bool CarDataLoaded { get; private set; }

    /// <summary>
    /// Starts non-empty so UpdateOwnedCarsStatus and the ownership checks can run before any car
    /// response arrives.
    /// </summary>
    public NftCars nftCars = new NftCars();

    // Profile Images
    public Avtar[] avtars;

    // public event references
    public event RefreshUi OnRefreshUi;

    // private references
    [SerializeField] private string res;
    private string AccessToken;

    // Profile Image For Update
    private Avtar selectedAvtar;


    private void Awake()
    {
        // The first instance becomes the singleton and survives scene loads. Later copies destroy
        // themselves, so every caller shares one instance.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            LoadUserCredentials();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // For the first instance, Awake has already done this load when the flag is set. Start
        // repeats it, so the level request, UI refresh and car request are issued a second time.
        if (PlayerPrefs.GetInt("Loaded") == 1)
        {
            LoadUserCredentials();
        }
    }

    private void LoadUserCredentials()
    {
        // The flag is 1 only after a profile update has been saved. Without it, nothing is
        // restored and the fields keep their inspector values.
        if (PlayerPrefs.GetInt("Loaded") == 1)
        {
            var token = PlayerPrefs.GetString("Token");
            var walletAddress = PlayerPrefs.GetString("WalletAddress");
            var userName = PlayerPrefs.GetString("UserName");
            var userId = PlayerPrefs.GetString("UserId");
            var userProgressId = PlayerPrefs.GetString("UserProgressId");

            // Without a token, every later request would send an empty bearer header, so the load
            // stops here.
            if (string.IsNullOrEmpty(token))
            {
                Debug.LogError("Token is null or empty");
                return;
            }

            SetToken(token);
            InitializeDataHolder(userName, walletAddress, userId, userProgressId);
            RequestPlayerLevelData();
        }
    }

    private void InitializeDataHolder(string userName, string walletAddress, string userId, string userProgressId)
    {
        // Only missing objects are created, so fields the restored values don't cover keep their
        // current contents.
        if (DataHolder == null)
        {
            DataHolder = new PlayerData_Req();
        }

        if (DataHolder.data == null)
        {
            DataHolder.data = new PlayerData();
        }

        DataHolder.data.username = userName;
        DataHolder.data.wallet_address = walletAddress;
        DataHolder.data._id = userId;
        DataHolder.data.user_progress_id = userProgressId;
    }

    private void RequestPlayerLevelData()
    {
        // If the level manager is missing, the UI refresh and the car request are skipped as well.
        if (New_LevelManager.Instance == null)
        {
            Debug.LogError("New_LevelManager.Instance is null");
            return;
        }

        New_LevelManager.Instance.ReqPlayerLevelData();
        RefreshUI();
        // CarAsNft reads DataHolder.data.wallet_address, so it must start after
        // InitializeDataHolder has filled it.
        StartCoroutine(CarAsNft());
    }

    // public API

    public string GetToken()
    {
        // Reads PlayerPrefs, not the AccessToken field. Requests therefore use whatever token was
        // last saved.
        string token = PlayerPrefs.GetString("Token");
        if (string.IsNullOrEmpty(token))
        {
            Debug.LogError("Token is null or empty");
        }

        return token;
    }

    public void SetToken(string token)
    {
        AccessToken = token;
    }

    // Update UI
    public void RefreshUI()
    {
        // Only starts the profile fetch. PersistentUI redraws at once with the data already held,
        // and OnRefreshUi fires later when the response lands.
        PlayerDataUpdate();

        PersistentUI.Instance?.UpdateUI();
    }

    public void ReloadWebPage()
    {
    }

    public void UpdateProfile()
    {
        // Everything before the coroutine's first yield runs inside this call, including the
        // PlayerPrefs save. The ownership flag on the next line is computed from nftCars as it was
        // before the new car responses arrive.
        StartCoroutine(PlayerDataReq());
        UpdateOwnedCarsStatus();
    }

    private IEnumerator PlayerDataReq()
    {
        if (DataHolder != null && DataHolder.data != null)
        {
            string username = DataHolder.data.username;
            // These keys are the ones LoadUserCredentials reads on the next launch.
            PlayerPrefs.SetInt("Loaded", 1);
            PlayerPrefs.SetString("UserName", username);
            var token = DataHolder.access_token;
            AccessToken = token;
            PlayerPrefs.SetString("Token", token);
            PlayerPrefs.SetString("UserProgressId", DataHolder.data.user_progress_id);
            New_LevelManager.Instance.ReqPlayerLevelData();
            PlayerPrefs.Save();
            // A string counts as a character collection here, so both null and zero-length wallets
            // skip the car request.
            if (!Microsoft.IdentityModel.Tokens.CollectionUtilities.IsNullOrEmpty(DataHolder.data.wallet_address))
            {
                yield return RequestNftCarData();
            }

            // This starts without waiting and posts to the same endpoint again, while the fuel
            // request below is awaited.
            StartCoroutine(CarAsNft());
            yield return RequestFuelData();
        }
    }

    private IEnumerator RequestNftCarData()
    {
        var nftCarDataUrl = Link.Link_NftCar();
        var form = new WWWForm();
        form.AddField("wallet_address", DataHolder.data.wallet_address);
        using (UnityWebRequest request = UnityWebRequest.Post(nftCarDataUrl, form))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // A successful transfer with a non-200 status shows the reload prompt. Transport
                // failures fall through silently.
                if (request.responseCode == 200)
                {
                    res = request.downloadHandler.text;
                    nftCars = JsonUtility.FromJson<NftCars>(res);
                    Loaded = true;
                    // With cars present, the spawn manager is told to load them with false. The
                    // garage path passes true instead.
                    if (nftCars.user_owned_cars.Length != 0)
                    {
                        SpawnManager.Instance.GetPlayerCars(false);
                    }
                }
                else
                {
                    MessageManager.Instance.ShowReloadCanvas("Login Failed Close To Reload");
                }
            }
        }
    }

    private IEnumerator RequestFuelData()
    {
        var getData = Link.Link_FuelUpdate() + DataHolder.data._id;
        using (UnityWebRequest request = UnityWebRequest.Get(getData))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                PlayerDataUpdate();
            }
        }
    }

    /// <summary>
    /// Request Car As Nft From Db
    /// </summary>
    private IEnumerator CarAsNft()
    {
        var form = new WWWForm();
        form.AddField("wallet_address", DataHolder.data.wallet_address);
        using (UnityWebRequest request = UnityWebRequest.Post(Link.Link_NftCar(), form))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            // Unlike RequestNftCarData, a non-200 reply shows no message.
            if (request.result == UnityWebRequest.Result.Success && request.responseCode == 200)
            {
                res = request.downloadHandler.text;
                nftCars = JsonUtility.FromJson<NftCars>(res);
                Loaded = true;
                if (nftCars.user_owned_cars.Length != 0)
                {
                    SpawnManager.Instance.GetPlayerCars(false);
                }
            }
        }
    }

    /// <summary>
    /// Request Car As Nft From Db
    /// </summary>

    public void CarAsNFTGarage()
    {
        StartCoroutine(CarAsNftGarage());
    }

    /// <summary>
    /// Request Car As Nft From Db
    /// </summary>
    private IEnumerator CarAsNftGarage()
    {
        // Without the loading canvas the request is not sent at all.
        if (LoadingCanvas.Instance != null)
        {
            LoadingCanvas.Instance.EnableGearLoadingScreen();
        }
        else
        {
            Debug.LogError("LoadingCanvas.Instance is null");
            yield break;
        }
        // Ensure DataHolder is not null
        if (DataHolder == null || DataHolder.data == null)
        {
            Debug.LogError("DataHolder or DataHolder.data is null");
            yield break;
        }

        // Cleared before the request, so readers see false while it is in flight and after any
        // failed or non-200 reply.
        CarDataLoaded = false;
        string carAsNft = Link.Link_NftCar();
        WWWForm form = new WWWForm();
        form.AddField("wallet_address", DataHolder.data.wallet_address);

        using (UnityWebRequest request = UnityWebRequest.Post(carAsNft, form))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GetToken());
            yield return request.SendWebRequest();

            // Only a failed transfer falls back to HandleNoNftCars. A success with another status
            // does nothing further.
            if (request.result == UnityWebRequest.Result.Success)
            {
                if (request.responseCode == 200)
                {
                    res = request.downloadHandler.text;
                    nftCars = JsonUtility.FromJson<NftCars>(res);
                    Loaded = true;
                    CarDataLoaded = true;
                    // Loaded and CarDataLoaded are already true here even when parsing gave
                    // nothing usable.
                    if (nftCars == null)
                    {
                        Debug.LogError("nftCars is null after JSON parsing");
                        yield break;
                    }

                    if (nftCars.user_owned_cars == null)
                    {
                        Debug.LogError("nftCars.user_owned_cars is null");
                        yield break;
                    }
                    HandleOwnedCars();
                }
            }
            else
            {
                HandleNoNftCars();
            }
        }
    }

    private void HandleOwnedCars()
    {
        // The welcome canvas opens in both branches. Cars are spawned only when at least one is
        // owned and the FreecarEnabler exists.
        if (nftCars.user_owned_cars.Length != 0)
        {
            var freeCarEnabler = FindFirstObjectByType<FreecarEnabler>();
            if (freeCarEnabler != null)
            {
                freeCarEnabler.EnableWelcomeScreenCanvas();
                SpawnManager.Instance.GetPlayerCars(true);
            }
            else
            {
                Debug.LogError("FreecarEnabler not found in the scene");
            }
        }
        else
        {
            var freeCarEnabler = FindFirstObjectByType<FreecarEnabler>();
            if (freeCarEnabler != null)
            {
                freeCarEnabler.EnableWelcomeScreenCanvas();
            }
            else
            {
                Debug.LogError("FreecarEnabler not found in the scene");
            }
        }
    }


    private void HandleNoNftCars()
    {
        var freeCarEnabler = FindFirstObjectByType<FreecarEnabler>();
        if (freeCarEnabler != null)
        {
            freeCarEnabler.EnableWelcomeScreenCanvas();
        }
        else
        {
            Debug.LogError("FreecarEnabler not found in the scene");
        }
    }

    // Data Refresh
    public void FuelUpdate()
    {
        StartCoroutine(GetFuelData());
    }


    /// <summary>
    /// Update User Fuel
    /// </summary>

    private IEnumerator GetFuelData()
    {
        // The user id is appended to the fuel endpoint, so DataHolder.data must already be set.
        var getData = Link.Link_FuelUpdate() + DataHolder.data._id;
        using (UnityWebRequest request = UnityWebRequest.Get(getData))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // A successful fuel call only triggers a profile re-fetch. Its own response body
                // is not read.
                PlayerDataUpdate();
            }
        }
    }

    public void DeductFuel()
    {
        StartCoroutine(FuelDeduct());
    }

    private IEnumerator FuelDeduct()
    {
        var form = new WWWForm();
        form.AddField("wallet_address", DataHolder.data.wallet_address);

        var getData = Link.Link_DeductFuel() + DataHolder.data._id;
        using (UnityWebRequest request = UnityWebRequest.Get(getData))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();
            // Runs whatever the result, so fuel and the profile are re-fetched even after a failed
            // deduction.
            FuelUpdate();
        }
    }

    /// <summary>
    /// Update User
    /// </summary>
    public void PlayerDataUpdate()
    {
        StartCoroutine(GetUserData());
    }

    /// <summary>
    /// Get Player Data 
    /// </summary>

    private IEnumerator GetUserData()
    {
        // Get Player Username , Level
        var getProfileLink = Link.Link_PlayerProfile() + DataHolder.data._id;
        using (UnityWebRequest request = UnityWebRequest.Get(getProfileLink))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                // The whole record is replaced, including access_token and the id used by the next
                // request.
                DataHolder = JsonUtility.FromJson<PlayerData_Req>(request.downloadHandler.text);
                // A transfer can succeed while the body reports another status. In that case the
                // player is sent to the reload prompt.
                if (DataHolder.status != 200)
                {
                    MessageManager.Instance.ShowReloadCanvas("User Not Found...... Close To Relogin");
                }
            }

            // Fires even when the request failed, so subscribers may redraw with unchanged data.
            OnRefreshUi?.Invoke();
        }
    }

    public void UpdateOwnedCarsStatus()
    {
        // Writes 1 only when at least one car is owned. Null data or an empty list both write 0.
        if (nftCars != null && nftCars.user_owned_cars != null && nftCars.user_owned_cars.Length > 0)
        {
            PlayerPrefs.SetInt("HasOwnedCars", 1);
        }
        else
        {
            PlayerPrefs.SetInt("HasOwnedCars", 0);
        }

        PlayerPrefs.Save();
    }

    public void DownloadProfileImage(string url)
    {
    }

    private IEnumerator Cor_SendPlayerData()
    {
        // Targets a fixed host instead of Link, with the user id as the last path segment.
        string url = $"https://game-api.example/api/private/v0/update-user-details/{instance.DataHolder.data._id}";

        var form = new WWWForm();
        // The avatar id is sent as img_url; GetPlayerProfileImage later matches that field against
        // avatar ids.
        form.AddField("img_url", selectedAvtar.id);
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GetToken());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // On success the profile is saved and re-fetched, so the new image id reaches
                // DataHolder.
                UpdateProfile();
            }
        }
    }

    /// <summary>
    /// SetProfile
    /// </summary>
    /// <param name="avtar"></param>
    public void SendPlayerImageData(Avtar avtar)
    {
        // Must be set before the coroutine starts, because Cor_SendPlayerData reads it when
        // building the form.
        selectedAvtar = avtar;
        StartCoroutine(Cor_SendPlayerData());
    }

    /// <summary>
    /// Player profile Image is Stored By ImageId So Here Get
    /// Player Profile Image Associated With that Id From 
    /// Avatars List
    /// </summary>
    /// <returns></returns> 
    public Sprite GetPlayerProfileImage()
    {
        // The first avatar whose id equals img_url wins. If there is no match, the first avatar's
        // icon is used, and an empty avtars array throws on that index.
        foreach (var avtar in avtars)
        {
            if (DataHolder.data.img_url == avtar.id)
                return avtar.icon;
        }

        return avtars[0].icon;
    }

    public DateTime DateConverter(String date)
    {
        // Expects millisecond precision and a literal trailing Z. A string without milliseconds
        // fails to parse.
        var format = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        var parsedDate = DateTime.MinValue;
        // With AssumeUniversal and no AdjustToUniversal, the parsed value comes back converted to
        // local time. That makes it comparable with DateTime.Now below.
        var success = DateTime.TryParseExact(date, format, null,
            System.Globalization.DateTimeStyles.AssumeUniversal,
            out parsedDate);

        if (!success)
        {
            Debug.LogError("Error parsing the string. Please check the format.");
        }

        // On failure this is DateTime.MinValue.
        return parsedDate;
    }

    public bool CanClaimDailyReward()
    {
        var date = DataHolder.data.rewardClaimedAt;
        var convertedDate = DateConverter(date);
        var currentTime = DateTime.Now;
        var timeDifference = currentTime - convertedDate;
        // A claim 23.5 hours ago gives false, and exactly 24 hours gives true. An unparseable
        // timestamp becomes MinValue, so the gap is huge and the result is true.
        return timeDifference.TotalHours >= 24;
    }
}
