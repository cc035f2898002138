/*
 * Runs the login screen. Awake hides it when PlayerPrefs records an earlier login. Typing in the
 * password field checks both inputs and can enable loginButton. Login checks the inputs, saves the
 * email to PlayerPrefs, and starts SendLoginRequest, which reads that stored email back, posts the
 * credentials, and on HTTP 200 copies the reply into PlayerPrefs and GameDataManager before hiding
 * the screen. Failures show a message based on the status code or on the server's own message.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Networking;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using System;

public partial class UserLogin : MonoBehaviour
{
    [SerializeField] private Button loginButton;

    [Header("Canvas Sections")]
    [SerializeField] private GameObject SignUpCanvas;
    [SerializeField] private GameObject ForgotPassCanvas;

    [SerializeField] private TMP_Text statusText;

    [SerializeField] private TMP_InputField emailField;
    [SerializeField] private TMP_InputField passwordField;

    [SerializeField] private GameObject welcomeScreen;

    /// <summary>
    /// Only SendLoginRequest sets this, on a 200 reply.
    /// </summary>
    bool loginSuccess;

    public TMP_InputField[] resetPassOtpFields;
    [SerializeField] private TMP_Text otpstatusText;

    /// <summary>
    /// Holds the last parsed error body, or null when that body was not valid JSON.
    /// </summary>
    private ServerResponse response;

    private void Awake()
    {
        // GetInt returns 0 when the key is absent, so on a first run the screen stays visible.
        if(PlayerPrefs.GetInt("isLoggedIn",0) == 1)
        {
            gameObject.SetActive(false);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Register a method to handle changes in passwordField
        passwordField.onValueChanged.AddListener(HandlePasswordChange);
    }

    private bool ValidateEmail(string email)
    {
        // Define a regular expression for a basic email pattern
        string emailPattern = @"^[^\s@]+@[^\s@]+\.[^\s@]+$";
        return Regex.IsMatch(email, emailPattern);
    }

    public void Login()
    {
        string email = emailField.text;
        string password = passwordField.text;

        // Saving must come first because SendLoginRequest reads the email from PlayerPrefs, not
        // from the field. An empty field saves nothing, but it also fails ValidateEmail, so no
        // request starts.
        SaveEmailData();

        if(!ValidateEmail(email))
        {
            statusText.text = "Invalid email format. Please enter a valid email address.";
        }
        if (!ValidatePassword(password))
        {
            statusText.text = "Invalid password format. Please enter a valid password.";
        }

        // Any failure ends on the generic message below, which overwrites the more specific
        // message set just above.
        if(ValidateEmail(email) && ValidatePassword(password))
        {
            StartCoroutine(SendLoginRequest());
        }
        else
        {
            statusText.text = "Please check your email and password.";
        }

        if(loginSuccess == true)
        {
            PlayerPrefs.SetInt("isLoggedIn",1);
        }
    }

    IEnumerator SendLoginRequest()
    {
        // The loading screen covers the request and is removed as soon as it returns, on both
        // branches.
        LoadingCanvas.Instance.EnableGearLoadingScreen();

        string password = passwordField.text;
        string useremail = PlayerPrefs.GetString("storedEmail");

        WWWForm form = new WWWForm();
        form.AddField("email", useremail);
        form.AddField("password", password);

        using (UnityWebRequest request = UnityWebRequest.Post(GameDataManager.instance.Link.Link_Login(), form))
        {
            yield return request.SendWebRequest();
            LoadingCanvas.Instance.DisableAllLoadingScreens();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // responseCode is a long; it is cast to int so it can feed the switch in
                // HandleLoginStatusCode.
                int responseCode = (int)request.responseCode;

                if(responseCode == 200)
                {
                    statusText.text = "Login Successful";
                    loginSuccess = true;
                    Debug.Log(request.downloadHandler.text);

                    PlayerData_Req playerData = JsonUtility.FromJson<PlayerData_Req>(request.downloadHandler.text);

                    // The email saved here is the same one that was posted, taken from
                    // PlayerPrefs.
                    PlayerPrefs.SetString("Email",useremail);
                    PlayerPrefs.SetInt("Loaded", 1);
                    PlayerPrefs.SetString("UserName",playerData.data.username);
                    PlayerPrefs.SetString("Token", playerData.access_token);
                    PlayerPrefs.SetString("UserId", playerData.data._id);
                    PlayerPrefs.SetString("UserProgressId", playerData.data.user_progress_id);
                    PlayerPrefs.SetString("WalletAddress", playerData.data.wallet_address);

                    GameDataManager.instance.SetToken(playerData.access_token);
                    // DataHolder is assigned before DownloadProfileImage, which reads img_url from
                    // it.
                    GameDataManager.instance.DataHolder = playerData;                  
                    New_LevelManager.Instance.ReqPlayerLevelData();
                    GameDataManager.instance.DownloadProfileImage(GameDataManager.instance.DataHolder.data.img_url);
                    GameDataManager.instance.RefreshUI();

                    gameObject.SetActive(false);
                }
                else
                {
                    // A successful transfer with a code other than 200, such as 201, ends in the
                    // default "An unknown error occurred".
                    HandleLoginStatusCode(responseCode);
                }
                
            }
            else
            {
                // JsonUtility throws ArgumentException on text that is not JSON, for example an
                // HTML error page; response is then null.
                try
                {
                    response = JsonUtility.FromJson<ServerResponse>(request.downloadHandler.text);
                }
                catch (ArgumentException)
                {
                    response = null;
                }
                // The + binds before ??, so the fallback is the whole "Login failed: " plus the
                // error. A body of {"message":"Wrong password"} shows "Wrong password", and a
                // non-JSON body shows the fallback.
                statusText.text = response?.message ?? "Login failed: " + request.error;
                Debug.LogError("Login failed: " + request.downloadHandler.text);
                LoadingCanvas.Instance.DisableAllLoadingScreens();
            }
        }
    }

    /// <summary>
    /// The checks run in order: empty, password rules, then email format; the first failure sets
    /// its message and stops. This is the only code shown that changes loginButton, and it only
    /// ever turns it on.
    /// </summary>
    private void HandlePasswordChange(string newPassword)
    {
        if (string.IsNullOrEmpty(newPassword))
        {
            statusText.text = "Password cannot be empty.";
            return;
        }
        // Validate password (e.g., length, complexity)
        if (!ValidatePassword(newPassword))
        {
            statusText.text = "Password must be 8-100 characters with at least 1 digit, upper/lowercase letters, and a special character. No spaces allowed.";
            return;
        }
        if (!ValidateEmail(emailField.text))
        {
            statusText.text = "Invalid email format. Please enter a valid email address.";
            return;
        }

        statusText.text = ""; // Clear any previous error message
        loginButton.interactable = true; // Enable button if validation passes
    }

    void HandleLoginStatusCode(int responseCode)
    {
        switch (responseCode)
        {
            case 400:
                statusText.text = "Invalid login information";
                break;
            case 401:
                statusText.text = "Unauthorized access";
                break;
            case 403:
                statusText.text = "Access forbidden";
                break;
            case 500:
                statusText.text = "Server error";
                break;
            default:
                statusText.text = "An unknown error occurred";
                break;
        }
    }

    /// <summary>
    /// Serializable so that JsonUtility will fill message from the error body.
    /// </summary>
    [Serializable]
    public class ServerResponse
    {
        public string message;
    }


    public void OpenForgotPassCanvas()
    {
        ForgotPassCanvas.SetActive(true);
        ClearInputFields();
    }

    public void OpenSignUpCanvas()
    {
        ClearInputFields();
        Debug.Log("Clear Input Fields Method Called");
        SignUpCanvas.SetActive(true);
    }

    /// <summary>
    /// Setting the password text raises onValueChanged, which runs HandlePasswordChange and writes
    /// a message. statusText is cleared last so that message is wiped.
    /// </summary>
    void ClearInputFields()
    {
        emailField.text = string.Empty;
        passwordField.text = string.Empty;
        statusText.text = string.Empty;
    }



    private void SaveEmailData()
    {
        if (emailField != null && !string.IsNullOrEmpty(emailField.text))
        {
            PlayerPrefs.SetString("storedEmail", emailField.text);
        }
    }

    /// <summary>
    /// Only passwordField is toggled, from its current type, and the label is refreshed so the
    /// change shows at once.
    /// </summary>
    public void PasswordVisibilityToggle()
    {
        // Toggle between InputType.Standard and InputType.Password
        bool isPasswordVisible = passwordField.inputType == TMP_InputField.InputType.Password;
        passwordField.inputType = isPasswordVisible ? TMP_InputField.InputType.Standard : TMP_InputField.InputType.Password;
        passwordField.ForceLabelUpdate(); // Force update the input field display
    }
}
