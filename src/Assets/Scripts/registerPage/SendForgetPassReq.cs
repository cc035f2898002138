/*
 * Sends a forgot-password request for the entered email and, on an HTTP 200 reply, shows the
 * code-entry screen. Any other outcome is only logged, and that screen stays hidden.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

public class SendForgetPassReq : MonoBehaviour
{
    [SerializeField] private TMP_InputField emailField;
    [SerializeField] private GameObject otpscreen;

    public void SendAPReq() 
    {
        StartCoroutine(SendForgetPassAPIReq());
    }

    IEnumerator SendForgetPassAPIReq()
    {
        string email = emailField.text;
        WWWForm form = new WWWForm();
        form.AddField("email", email);

        Debug.Log(email);


        using (UnityWebRequest request = UnityWebRequest.Post(GameDataManager.instance.Link.Link_ForgetPassword(), form))
        {
            yield return request.SendWebRequest();
            // Both a transport success and code 200 are required before the code-entry screen is
            // shown.
            if (request.result == UnityWebRequest.Result.Success && request.responseCode == 200)
            {
                Debug.Log("Password Request Sent Successfully");
                otpscreen.SetActive(true);
            }
            else
            {
                Debug.Log("Request not Sent Properly" + request.error);
            }
        }
    }
}
