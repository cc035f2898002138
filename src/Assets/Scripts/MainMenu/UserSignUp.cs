/*
 * Drives a sign-up form by validating four input fields as the user types and enabling the sign-up
 * button only when every check passes. Awake disables the button and builds the error-message
 * table before Start hooks each field's onValueChanged, so the table exists before any check can
 * read it. RegisterUser starts the request coroutine and stores the email without waiting for the
 * reply. A 200 response opens the OTP verification canvas. A failure shows the server's message or
 * the transport error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Linq;  // for LINQ Any()

public class UserSignUp : MonoBehaviour
{
    /// <summary>
    /// Starts non-interactable, and only CheckButtonInteractable switches it on, once every field
    /// check passes.
    /// </summary>
    [SerializeField] private Button signUpButton;
    public TMP_InputField usernameField, emailField, passwordField, confirmPasswordField;
    public TMP_Text statusText;
    
    public GameObject verifyOTPCanvas;

    /// <summary>
    /// Shape of the server's JSON error body; JsonUtility fills message from a top-level "message"
    /// key.
    /// </summary>
    [System.Serializable]
    public class ServerResponse
    {
        public string message;
    }

    private string emptyFieldError = "Please fill in all fields.";
    private string passwordMismatchError = "Passwords do not match.";
    private string passwordLengthError = "Password must be at least 8 characters long.";
    private string passwordComplexityError = "Password must contain uppercase, lowercase, numbers, and special characters.";

    private ServerResponse response;  // Server response handler

    /// <summary>
    /// Maps the short keys used by CheckButtonInteractable and ValidatePassword to the user-facing
    /// strings above; a key missing here would throw KeyNotFoundException at lookup.
    /// </summary>
    private Dictionary<string, string> errorMessages;

    private void Awake()
    {
        // Initially disable the sign-up button until inputs are valid
        signUpButton.interactable = false;

        // Initialize error messages
        errorMessages = new Dictionary<string, string>
        {
            { "emptyField", emptyFieldError },
            { "passwordMismatch", passwordMismatchError },
            { "passwordLength", passwordLengthError },
            { "passwordComplexity", passwordComplexityError }
        };
    }

    private void Start()
    {
        // Listen to real-time input change events
        usernameField.onValueChanged.AddListener(HandleInputChange);
        emailField.onValueChanged.AddListener(HandleInputChange);
        passwordField.onValueChanged.AddListener(HandleInputChange);
        confirmPasswordField.onValueChanged.AddListener(HandleInputChange);
    }

    public void RegisterUser()
    {
        string password = passwordField.text;
        string confirmPassword = confirmPasswordField.text;

        if (password != confirmPassword)
        {
            statusText.text = "Password and confirm password do not match.";
            return;
        }

        // The coroutine runs asynchronously, so the email is saved and the log written before the
        // server has answered, whatever the outcome.
        StartCoroutine(SendRegistrationRequest());
        SaveEmailData();
        Debug.Log("Request Sent");
    }

    IEnumerator SendRegistrationRequest()
    {
        WWWForm form = new WWWForm();
        form.AddField("email", emailField.text);
        form.AddField("password", passwordField.text);
        form.AddField("username", usernameField.text);

        using (UnityWebRequest www = UnityWebRequest.Post(GameDataManager.instance.Link.Link_SignUp(), form))
        {
           
            yield return www.SendWebRequest();
            // Only a completed transfer with code 200 shows success and opens the OTP canvas; a
            // completed transfer with any other code leaves the status text and canvases as they
            // were.
            if (www.result == UnityWebRequest.Result.Success)
            {
                if(www.responseCode == 200){
                    Debug.Log(www.downloadHandler.text);
                    statusText.text = "Registration Successful";
                    verifyOTPCanvas.SetActive(true);
                }
                
            }
            else
            {
                // JsonUtility throws ArgumentException on text that is not valid JSON, such as an
                // HTML error page; response is then set to null so the message below falls back.
                try
                {
                    response = JsonUtility.FromJson<ServerResponse>(www.downloadHandler.text);
                }
                catch (ArgumentException)
                {
                    response = null;
                }
                statusText.text = response?.message ?? "Registration failed: " + www.error;
                verifyOTPCanvas.SetActive(false);
                Debug.LogError("Registration failed: " + www.downloadHandler.text);
            }
        }
    }

    // Clear input fields
    public void ClearInputFields()
    {
        usernameField.text = string.Empty;
        emailField.text = string.Empty;
        passwordField.text = string.Empty;
        confirmPasswordField.text = string.Empty;
        statusText.text = string.Empty;
    }

    // This method is called whenever the input fields change
    private void HandleInputChange(string newValue)
    {
        CheckButtonInteractable();
    }

    // Function to check if the password has an uppercase letter
    private bool HasUppercase(string password)
    {
        return password.Any(char.IsUpper);
    }

    // Function to check if the password has a lowercase letter
    private bool HasLowercase(string password)
    {
        return password.Any(char.IsLower);
    }

    // Function to check if the password has a digit
    private bool HasDigit(string password)
    {
        return password.Any(char.IsDigit);
    }

    // Function to check if the password has a special character
    private bool HasSpecialChar(string password)
    {
        // Counts punctuation and symbols such as '!' or '@', but not spaces or tabs, since
        // whitespace is excluded along with letters and digits.
        return password.Any(c => !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c));
    }

    // This function checks if the button should be interactable and toggles its visibility
    private void CheckButtonInteractable()
    {
        // Checks run in a fixed order and only the first failure is shown: empty field, then
        // mismatch, then password rules. For example, an empty username reports the empty-field
        // message even if the passwords also differ.
        if (string.IsNullOrEmpty(usernameField.text) || string.IsNullOrEmpty(emailField.text) ||
            string.IsNullOrEmpty(passwordField.text) || string.IsNullOrEmpty(confirmPasswordField.text))
        {
            signUpButton.interactable = false;
            statusText.text = errorMessages["emptyField"];
        }
        else if (passwordField.text != confirmPasswordField.text)
        {
            signUpButton.interactable = false;
            statusText.text = errorMessages["passwordMismatch"];
        }
        else
        {
            // Check password criteria
            string passwordCheck = ValidatePassword(passwordField.text);
            if (!string.IsNullOrEmpty(passwordCheck))
            {
                signUpButton.interactable = false;
                statusText.text = passwordCheck;
            }
            else
            {
                signUpButton.interactable = true;
                statusText.text = "";
            }
        }
    }

    // Function to validate password criteria
    private string ValidatePassword(string password)
    {
        // Length is tested first, and each later test returns on the first missing class. Example:
        // "Abcdefg1" has 8 characters, upper, lower and digit, so it returns the complexity
        // message plus " Missing special character."; "Abcdefg1!" returns the empty string, which
        // the caller treats as valid.
        if (password.Length < 8)
        {
            return errorMessages["passwordLength"];
        }
        
        // Check for uppercase, lowercase, digit, and special character
        if (!HasUppercase(password))
        {
            return errorMessages["passwordComplexity"] + " Missing uppercase letter.";
        }

        if (!HasLowercase(password))
        {
            return errorMessages["passwordComplexity"] + " Missing lowercase letter.";
        }

        if (!HasDigit(password))
        {
            return errorMessages["passwordComplexity"] + " Missing number.";
        }

        if (!HasSpecialChar(password))
        {
            return errorMessages["passwordComplexity"] + " Missing special character.";
        }

        return ""; // No error
    }

    private void SaveEmailData()
    {
        // Stores the typed email under "storedEmail" in PlayerPrefs; an empty field writes nothing
        // and leaves any earlier value in place.
        if (emailField != null && !string.IsNullOrEmpty(emailField.text))
        {
            PlayerPrefs.SetString("storedEmail", emailField.text);
        }
    }

    public void PasswordVisibilityToggle()
    {
        if (passwordField.inputType == TMP_InputField.InputType.Password)
        {
            passwordField.inputType = TMP_InputField.InputType.Standard;
        }
        else
        {
            passwordField.inputType = TMP_InputField.InputType.Password;
        }
        // Refreshes the displayed text so switching between masked and plain characters shows at
        // once.
        passwordField.ForceLabelUpdate();
    }

    public void ConfirmPasswordVisibilityToggle()
    {
        if (confirmPasswordField.inputType == TMP_InputField.InputType.Password)
        {
            confirmPasswordField.inputType = TMP_InputField.InputType.Standard;
        }
        else
        {
            confirmPasswordField.inputType = TMP_InputField.InputType.Password;
        }
        confirmPasswordField.ForceLabelUpdate();
    }
}
