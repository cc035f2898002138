/*
 * Keeps one persistent profile panel that shows the player's name, ID and XP progress from
 * GameDataManager's data holder and switches between the profile and inbox views. Start fills the
 * panel and passes the stored image URL to DownloadProfileImage. A username save posts the
 * displayed name with the access token and locks the save and exit buttons while it waits. On
 * either outcome it redraws from the data holder and unlocks the buttons. Logout removes the
 * stored login keys, destroys the panel and loads the first scene.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlayerProfile : MonoBehaviour
{
    GameDataManager gameDataManager;

    [Header("Top Section")]
    [SerializeField] GameObject Profile;
    [SerializeField] GameObject Inbox;
    [SerializeField] Button ExitButton;
    [SerializeField] Button SaveButton;
    [SerializeField] public TMP_Text usernameText;
    [SerializeField] TMP_Text userIDText;
    [SerializeField] TMP_Text lowerXPText;
    [SerializeField] TMP_Text upperXPText;
    [SerializeField] public Image XPBar;
    public static PlayerProfile instance;

    [Header("Bottom Section")]
    [SerializeField] GameObject UserNameChangeCanvas;
    [SerializeField] TextMeshProUGUI Txt_ProfileName;


    private void Awake()
    {
        // DontDestroyOnLoad runs before the duplicate check, so a second copy is also marked
        // persistent and then destroyed; Init still runs on it in that same Awake.
        DontDestroyOnLoad(gameObject);

        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject); // Destroy duplicate instances
        }

        Init();
    }
    void Start()
    {
        if (gameDataManager == null) { gameDataManager = GameDataManager.instance; }

        DisplayPlayerDetails();

        // The image URL comes from the data holder, so GameDataManager must have loaded player
        // data before Start.
        gameDataManager.DownloadProfileImage(gameDataManager.DataHolder.data.img_url);
        gameDataManager.SetProfileImageDelegate = SetProfileImage;

    }

    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
        Init(); 
    }

    /// <summary>
    /// Runs on both enable and disable, so the panel reopens on the profile view rather than the
    /// inbox.
    /// </summary>
    private void Init()
    {
        Inbox.SetActive(false);
        Profile.SetActive(true);
    }

    public void DisplayPlayerDetails() {
        gameDataManager = GameDataManager.instance;
        usernameText.text = gameDataManager.DataHolder.data.username;
        userIDText.text = gameDataManager.DataHolder.data.user_id;

        float currentXP = gameDataManager.DataHolder.data.player_profile.xp.current_xp;
        float nextXP = gameDataManager.DataHolder.data.player_profile.xp.next_xp_reward;
        float previousXP = gameDataManager.DataHolder.data.player_profile.xp.previous_xp_reward;

        lowerXPText.text = previousXP.ToString();
        upperXPText.text = nextXP.ToString();

        // The XP bar fill is progress between the previous and next reward thresholds; with
        // previous 100, next 300 and current 200 the fill is 0.5.
        float value = (currentXP - previousXP) / (nextXP - previousXP);
        XPBar.fillAmount = value;
    }

    void SetProfileImage(Texture2D texture)
    {
    }




    #region Button Functions
    public void Clicked_Profile()
    {
        Profile.SetActive(true);
        Inbox.SetActive(false);
    }

    public void Clicked_Inbox()
    {
        Profile.SetActive(false);
        Inbox.SetActive(true);
    }

    public void SendUserName()
    {
        Debug.Log(".........................................................Button Triggered");
        StartCoroutine(Cor_SendUserName());
    }

    IEnumerator Cor_SendUserName()
    {

        // Ensure GameDataManager is not null before accessing it
        gameDataManager = GameDataManager.instance;

        // Check if the instance is null
        if (gameDataManager == null)
        {
            Debug.LogError("GameDataManager is not initialized!");
            yield break;
        }

        WWWForm form = new WWWForm();
        // The name sent is the text currently in usernameText, not a separate input field.
        string username = usernameText != null ? usernameText.text : "";

        form.AddField("username", username);

        // The empty check comes after the form is built but before the buttons are locked, so an
        // empty name leaves the UI untouched.
        if (string.IsNullOrEmpty(username))
        {
            Debug.LogError("Username is empty!");
            yield break;
        }

        if (SaveButton != null) { SaveButton.interactable = false; }
        if (ExitButton != null) { ExitButton.interactable = false; }

        // The target is the address from Link_SaveProfileImage with the user's _id appended; using
        // disposes the request when the coroutine ends.
        using var webRequest = UnityWebRequest.Post(
            gameDataManager.Link.Link_SaveProfileImage() + gameDataManager.DataHolder.data._id,
            form
        );

        webRequest.SetRequestHeader("Authorization", "Bearer " + gameDataManager.DataHolder.access_token);

        // Send the request
        yield return webRequest.SendWebRequest();





        // The loading screen appears only after the response arrives, and both branches below hide
        // it again.
        LoadingCanvas.Instance.EnableGearLoadingScreen(); // Show loading screen

        // Handle the response
        if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
        {
            Debug.Log("......Player Profile API Called Sucessfull");

            gameDataManager.UpdateProfile();
            gameDataManager.RefreshUI();
            // Waits three seconds after UpdateProfile and RefreshUI before redrawing from the data
            // holder.
            yield return new WaitForSeconds(3f); // Simulate loading time

            DisplayPlayerDetails();

            if (SaveButton != null) { SaveButton.interactable = true; }
            if (ExitButton != null) { ExitButton.interactable = true; }

            LoadingCanvas.Instance.DisableAllLoadingScreens();
        }
        else
        {
            Debug.LogError("Failed to update username: " + webRequest.error);
            MessageManager.Instance.ShowMessage("Username could not be updated.");
            // Redrawing on failure puts the stored username back into the label, replacing the
            // rejected one.
            DisplayPlayerDetails();

            if (SaveButton != null) { SaveButton.interactable = true; }
            if (ExitButton != null) { ExitButton.interactable = true; }

            LoadingCanvas.Instance.DisableAllLoadingScreens();
        }
    }


    /// <summary>
    /// Deletes the saved login keys and saves PlayerPrefs before destroying the persistent panel
    /// and loading build index 0.
    /// </summary>
    public void Logout()
    {
        // Clear saved authentication data (example using PlayerPrefs)
        PlayerPrefs.DeleteKey("Token");
        PlayerPrefs.DeleteKey("UserName");
        PlayerPrefs.DeleteKey("UserId");
        PlayerPrefs.DeleteKey("UserProgressId");
        PlayerPrefs.DeleteKey("WalletAddress");
        PlayerPrefs.DeleteKey("Loaded");
        PlayerPrefs.Save(); // Ensure changes are saved

        // Destroy the profile instance
        Destroy(gameObject);

        // Load the Login Scene
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }

    #endregion

    public class empty
    {
        public string result;
    }

}
