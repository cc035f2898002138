/*
 * Sends a one-time code for verification by joining the text of the OTP input fields and posting
 * it with the email to the verify link. On a 200 reply it shows a success message, waits 1.5
 * seconds, then switches from the sign-up screens to the login canvas.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class ValidateOTP : MonoBehaviour
{
    public TMP_InputField[] registerotpFields;
    string otp;
    public TMP_InputField emailField;
    public TMP_Text statusText;
    public GameObject signupCanvas, loginCanvas;

    public void VerifyOTP()
    {
        StartCoroutine(SendVerificationRequest());
    }

    private string GetRegisterOTP()
    {
        string result = "";
        // Joins fields in array order, so fields holding 1, 2, 3 and 4 give "1234". A null entry
        // is skipped with a warning, which makes the code sent shorter, and an empty array sends
        // an empty string.
        foreach (TMP_InputField field in registerotpFields)
        {
            if (field != null)
            {
                result += field.text;
            }
            else
            {
                Debug.LogWarning("One of the OTP fields is null.");
            }
        }
        return result;
    }

    IEnumerator SendVerificationRequest()
    {
        otp = GetRegisterOTP();

        WWWForm form = new WWWForm();
        form.AddField("email", emailField.text);
        Debug.Log(emailField.text);
        form.AddField("otp", otp);

        using (UnityWebRequest www = UnityWebRequest.Post(GameDataManager.instance.Link.Link_VerifyOtp(), form))
        {

            yield return www.SendWebRequest();
            if (www.result == UnityWebRequest.Result.Success)
            {
                if(www.responseCode == 200){
                    Debug.Log(www.downloadHandler.text);
                    statusText.text = "User Verified Successfully";
                    MessageManager.Instance.ShowMessage("User Verified Successfully!!");
                    
                    yield return new WaitForSeconds(1.5f);
                    loginCanvas.SetActive(true);
                    signupCanvas.SetActive(false);
                    // This object is hidden last, because deactivating it stops coroutines running
                    // on it and any step placed after this line would not run.
                    gameObject.SetActive(false);
                }
            }
            else
            {
                statusText.text = "User Verification Failed " + www.error;
                Debug.LogError("User Verification Failed :  " + www.error);
            }
        }

    }
}
