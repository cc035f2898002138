/*
 * Sets a new password for an email and then returns to the login canvas. Each edit of the
 * new-password field runs HandlePasswordChange, which checks the password and then the email
 * format and turns resetButton on only if both pass. ResetPass posts the email and the new
 * password, and only an HTTP 201 reply counts as success.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Text.RegularExpressions;

public partial class ResetPassword : MonoBehaviour
{
    [SerializeField] private Button resetButton;
    [SerializeField] private TMP_InputField newPassField;
    [SerializeField] private TMP_InputField confirmPassField;
    [SerializeField] private TMP_InputField emailField;
    [SerializeField] private TMP_Text statusText;
    [SerializeField] private GameObject loginCanvas;

    void Start()
    {
        // Only the new-password field is watched, so editing the email or confirm field does not
        // run the checks again.
        newPassField.onValueChanged.AddListener(HandlePasswordChange);
    }

    private bool ValidateEmail(string email)
    {
        // Define a regular expression for a basic email pattern
        string emailPattern = @"^[^\s@]+@[^\s@]+\.[^\s@]+$";
        return Regex.IsMatch(email, emailPattern);
    }

    public void ResetPass()
    {
        StartCoroutine(ResetPasswordAPICall());
    }

    IEnumerator ResetPasswordAPICall()
    {
        string newPassword = newPassField.text;
        // The email is read from this object's own emailField when the request is built.
        string email = emailField.text;

        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", newPassword);
        Debug.Log(email);

        using (UnityWebRequest request = UnityWebRequest.Post(GameDataManager.instance.Link.Link_ResetPassword(), form))
        {
            yield return request.SendWebRequest();

            // A transport success with any code other than 201, such as 200, takes the failure
            // branch.
            if (request.result == UnityWebRequest.Result.Success && request.responseCode == 201)
            {
                statusText.text = "Password Reset Successfully";

                MessageManager.Instance.ShowMessage("Password Reset Successfully!!");
                loginCanvas.SetActive(true);
                // Hiding this object comes after the login canvas has been shown.
                gameObject.SetActive(false);

                Debug.Log("Password Reset Successfully");
                Debug.Log(request.downloadHandler.text);
            }
            else
            {
                // The error text and the status code are both logged, since a non-201 success has
                // no error text of its own.
                Debug.LogError("Process Failed! " + request.error + "HTTP Status : " + request.responseCode);
            }
        }
    }
    /// <summary>
    /// The checks run in order: empty, then password rules, then email. The first failure sets its
    /// message, disables the button and stops.
    /// </summary>
    private void HandlePasswordChange(string newPassword)
    {
        if (string.IsNullOrEmpty(newPassword))
        {
            statusText.text = "Password cannot be empty.";
            resetButton.interactable = false; // Disable button if password is empty
            return;
        }

        // Validate password (e.g., length, complexity)
        if (!ValidatePassword(newPassword))
        {
            statusText.text = "Password must be 8-100 characters with at least 2 digits, upper/lowercase letters, and a special character. No spaces allowed.";
            resetButton.interactable = false; // Disable button if validation fails
            return;
        }

        if (!ValidateEmail(emailField.text))
        {
            statusText.text = "Invalid email format. Please enter a valid email address.";
            resetButton.interactable = false; // Disable button if validation fails
            return;
        }

        statusText.text = ""; // Clear any previous error message
        resetButton.interactable = true; // Enable button if validation passes
    }

    /// <summary>
    /// Each field flips from its own current type, so two fields that start out of step stay out of
    /// step.
    /// </summary>
    public void PasswordVisibilityToggle()
    {
        TogglePasswordVisibility(newPassField);
        TogglePasswordVisibility(confirmPassField);
    }
    private void TogglePasswordVisibility(TMP_InputField inputField)
    {
        // Toggle between InputType.Standard and InputType.Password
        bool isPasswordVisible = inputField.inputType == TMP_InputField.InputType.Password;
        inputField.inputType = isPasswordVisible ? TMP_InputField.InputType.Standard : TMP_InputField.InputType.Password;
        inputField.ForceLabelUpdate(); // Force update the input field display
    }
}
