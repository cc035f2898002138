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

    string ResetOTP()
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
        StartCoroutine(ResetNewPassword());
    }

    IEnumerator ResetNewPassword()
    {
        string resetPassEmail = emailField.text;
        string otpCode = ResetOTP();

        WWWForm form = new WWWForm();
        form.AddField("otp", otpCode);
        form.AddField("email", resetPassEmail);

        using (UnityWebRequest forgotEmailRequest = UnityWebRequest.Post(GameDataManager.instance.Link.Link_VerifyResetPassword(), form))
        {
            yield return forgotEmailRequest.SendWebRequest();

            if (forgotEmailRequest.result == UnityWebRequest.Result.Success)
            {
                if (forgotEmailRequest.responseCode == 200)
                {
                    resetPassCanvas.SetActive(true);
                    Debug.Log(forgotEmailRequest.downloadHandler.text);

                    MessageManager.Instance.ShowMessage("User Verified Successfully!!");
                    forgetPasswordCanvas.SetActive(false);
                    gameObject.SetActive(false);
                }
            }
            else
            {
                Debug.LogError("Process Failed! " + forgotEmailRequest.error);
            }
        }
    }
}
