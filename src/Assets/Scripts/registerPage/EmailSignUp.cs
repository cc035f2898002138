/*
 * Drives six account flows: registration, registration code check, login, forgot-password request,
 * reset-code check and password reset. Each public method starts a coroutine that posts a WWWForm
 * to one of the URL fields set in the Inspector and writes the result to the shared statusText.
 * Verification codes are built by joining the text of an array of input fields in array order.
 * Registration also stores the email in PlayerPrefs under "storedEmail". The three reset steps all
 * read the email from resetPassEmailField, so that field must keep its value from the first step
 * to the last.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class EmailSignUp : MonoBehaviour
{
    public TMP_Text statusText;
    public TMP_InputField emailField;
    public TMP_InputField usernameField;
    public TMP_InputField passwordField;
    public TMP_InputField confirmPasswordField;

    public TMP_InputField loginField;
    public TMP_InputField loginPasswordField;
    public TMP_InputField resetPassEmailField;
    public TMP_InputField newPassField;
    public TMP_InputField confirmNewPassField;


    public TMP_InputField[] registerotpFields;
    public TMP_InputField[] resetPassOtpFields;

    /// <summary>
    /// Each URL starts empty and has to be assigned before its flow can reach a server.
    /// </summary>
    public string registrationURL = "";
    public string verifyOTPURL = "";
    public string loginURL = "";
    public string forgotPasswordURL = "";
    public string verifyresePassOTPURL = "";
    public string resetPasswordURL = "";
    

    /// <summary>
    /// Holds the registration code last built by SendVerificationRequest; nothing else reads it.
    /// </summary>
    private string otp;

    public void RegisterUser()
    {
        string email = emailField.text;
        string username = usernameField.text;
        string password = passwordField.text;
        string confirmPassword = confirmPasswordField.text;
        // On a mismatch the method returns before any request is sent or any email is saved.
        if (password != confirmPassword)
        {
            Debug.LogError("Password and confirm password do not match.");
            statusText.text = "Password and confirm password do not match.";
            return;
        }
        // StartCoroutine runs the coroutine up to its first yield at once, so the request is
        // already sent when SaveEmailData stores the email.
        StartCoroutine(SendRegistrationRequest());
        SaveEmailData();
        Debug.Log("Request Sent");

    }

    /// <summary>
    /// Reads the input fields again when the request is built, not the locals taken in
    /// RegisterUser.
    /// </summary>
    private IEnumerator SendRegistrationRequest()
    {
        WWWForm form = new WWWForm();
        form.AddField("email", emailField.text);
        form.AddField("username", usernameField.text);
        form.AddField("password", passwordField.text);
        using UnityWebRequest request = UnityWebRequest.Post(registrationURL, form);
        yield return request.SendWebRequest();
        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log(request.downloadHandler.text);
            statusText.text = "Registration Successful";
            Debug.Log("Registration successful");
        }
        else
        {
            // The error is appended with no separator, so a failure shows "Registration failed"
            // followed directly by the error text.
            statusText.text = "Registration failed" + request.error;
            Debug.LogError("Registration failed: " + request.error);
        }
    }

    private void SaveEmailData()
    {
        // An empty field writes nothing, so any email stored earlier stays in PlayerPrefs.
        if (emailField != null && !string.IsNullOrEmpty(emailField.text))
        {
            PlayerPrefs.SetString("storedEmail", emailField.text);
        }
    }

    public void VerifyOTP()
    {
        StartCoroutine(SendVerificationRequest());
    }

    /// <summary>
    /// With fields holding "1", "2", "3", "4" this returns "1234". An empty field adds nothing, so
    /// a skipped digit yields a shorter code rather than an error.
    /// </summary>
    private string GetRegisterOTP()
    {
        string otpCode = "";
        foreach (TMP_InputField field in registerotpFields)
        {
            otpCode += field.text;
        }
        return otpCode;
    }

    private IEnumerator SendVerificationRequest()
    {
        otp = GetRegisterOTP();
        Debug.Log(otp);

        WWWForm formData = new WWWForm();
        // Verification reuses the registration email field, so the address must still be in that
        // field when the code is sent.
        formData.AddField("email", emailField.text);
        Debug.Log(emailField.text);
        formData.AddField("otp", otp);
        Debug.Log(otp);

        using UnityWebRequest request = UnityWebRequest.Post(verifyOTPURL, formData);
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log(request.downloadHandler.text);
            statusText.text = "User Verified Successfully";
        }
        else
        {
            statusText.text = "User Verification Failed " + request.error;
            Debug.LogError("User Verification Failed :  " + request.error);
        }
    }
    public void Login()
    {
        StartCoroutine(SendLoginRequest());
    }

    /// <summary>
    /// Posts loginField as "email". On success the raw response body is shown in statusText, and
    /// the parsed token is only checked and logged, not stored.
    /// </summary>
    IEnumerator SendLoginRequest()
    {
        string password = loginPasswordField.text;
        string useremail = loginField.text;

        WWWForm form = new WWWForm();
        form.AddField("email", useremail);
        form.AddField("password", password);

        using (UnityWebRequest request = UnityWebRequest.Post(loginURL, form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                statusText.text = request.downloadHandler.text;
                Debug.Log("Login successful");
                Debug.Log(request.downloadHandler.text);
                // JsonUtility fills only fields whose names match JSON keys; keys that are missing
                // leave those strings null.
                UserData userData = JsonUtility.FromJson<UserData>(request.downloadHandler.text);
                Debug.Log(userData != null && !string.IsNullOrEmpty(userData.access_token) ? "Access token received" : "No access token received");
            }
            else
            {
                // On failure statusText is left unchanged, so the screen keeps whatever message it
                // showed before.
                Debug.LogError("Login failed: " + request.error);
            }
        }
    }

    public void SendVerificationCode()
    {
        StartCoroutine(SendVerifyCode());
    }

    /// <summary>
    /// First reset step: only the email is posted, and the server is expected to send the code to
    /// that address.
    /// </summary>
    IEnumerator SendVerifyCode()
    {
        string resetPassEmail = resetPassEmailField.text;

        WWWForm form = new WWWForm();
        form.AddField("email", resetPassEmail);

        using (UnityWebRequest forgotEmailRequest = UnityWebRequest.Post(forgotPasswordURL, form))
        {
            yield return forgotEmailRequest.SendWebRequest();

            if (forgotEmailRequest.result == UnityWebRequest.Result.Success)
            {
                statusText.text = "Check your email for verification Code";
                Debug.Log("Login successful");
                Debug.Log(forgotEmailRequest.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Process Failed! " + forgotEmailRequest.error);
            }
        }
    }

    /// <summary>
    /// Same joining as GetRegisterOTP, but over resetPassOtpFields.
    /// </summary>
    string GetResetOTP()
    {
        string otpCode = "";

        foreach (TMP_InputField field in resetPassOtpFields)
        {
            otpCode += field.text;
        }
        return otpCode;
    }

    public void VerifyResetPasswordOTP()
    {
        StartCoroutine(SendResetOTPVerificationRequest());
    }

    /// <summary>
    /// Second reset step: the code is paired with the same resetPassEmailField used in the first
    /// step.
    /// </summary>
    IEnumerator SendResetOTPVerificationRequest()
    {
        string resetPassEmail = resetPassEmailField.text;
        string otpCode = GetResetOTP();
        Debug.Log(otpCode);

        WWWForm form = new WWWForm();
        form.AddField("otp", otpCode);
        form.AddField("email", resetPassEmail);

        using (UnityWebRequest request = UnityWebRequest.Post(verifyresePassOTPURL, form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                statusText.text = "Password Reset Successfully";
                Debug.Log("Password Reset Successfully");
                Debug.Log(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Process Failed! " + request.error);
            }
        }
    }

    public void ResetPass()
    {
        StartCoroutine(ResetPassword());
    }

    IEnumerator ResetPassword()
    {
        string newPassword = newPassField.text;
        string email = resetPassEmailField.text;
        // The check runs inside the coroutine, and yield break ends it before any form is built or
        // sent.
        if (newPassword != confirmNewPassField.text)
        {
            statusText.text = "Password and confirm password do not match.";
            yield break;
        }

        WWWForm form = new WWWForm();
        form.AddField("email", email);
        form.AddField("password", newPassword);

        using (UnityWebRequest request = UnityWebRequest.Post(resetPasswordURL, form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                statusText.text = "Password Reset Successfully";
                Debug.Log("Password Reset Successfully");
                Debug.Log(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Process Failed! " + request.error);
            }
        }
    }

}
