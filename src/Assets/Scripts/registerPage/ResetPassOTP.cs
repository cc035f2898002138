/*
 * Checks a password-reset code and, on an HTTP 200 reply, replaces the forgot-password screens
 * with the reset-password canvas. The coroutine joins the digit fields into one code and posts it
 * with the email to the address from GameDataManager's link provider.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class ResetPassOTP : MonoBehaviour
{
    [SerializeField] private GameObject resetPassCanvas;
    [SerializeField] private TMP_InputField emailField;
    public TMP_InputField[] resetPassOtpFields;
    [SerializeField] private TMP_Text otpstatusText;

    [SerializeField] private GameObject forgetPasswordCanvas;   

    /// <summary>
    /// Concatenates the fields in array order; for example "4", "0", "7", "1" becomes "4071".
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

    IEnumerator SendResetOTPVerificationRequest()
    {
        string resetPassEmail = emailField.text;
        string otpCode = GetResetOTP();

        WWWForm form = new WWWForm();
        form.AddField("otp", otpCode);
        form.AddField("email", resetPassEmail);

        using (UnityWebRequest request = UnityWebRequest.Post(GameDataManager.instance.Link.Link_VerifyResetPassword(), form))
        {
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // Only a 200 reply switches screens. Other successful codes do nothing, and
                // failures are only logged.
                if (request.responseCode == 200)
                {
                    // The reset canvas is shown before this object and the forgot-password canvas
                    // are hidden.
                    resetPassCanvas.SetActive(true);
                    Debug.Log(request.downloadHandler.text);

                    MessageManager.Instance.ShowMessage("User Verified Successfully!!");
                    forgetPasswordCanvas.SetActive(false);
                    gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.LogError("Process Failed! " + request.error);
            }
        }
    }
}
