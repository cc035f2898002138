/*
 * On Start, sends a single GET request to apiUrl, with token as the raw Authorization header
 * value. It logs the response body on success or the error text otherwise. Nothing from the
 * response is parsed or kept.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

public class TrialCarAPI : MonoBehaviour
{
    public string apiUrl = "https://your-api-endpoint/trial-car";
    public string token = "";

    void Start()
    {
        StartCoroutine(GetTrialCarData());
    }

    IEnumerator GetTrialCarData()
    {
        // The using block disposes the request once the coroutine resumes after the send and the
        // result has been logged.
        using (UnityWebRequest request = UnityWebRequest.Get(apiUrl))
        {
            request.SetRequestHeader("Authorization", token);
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log(request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Request Failed" + request.error);
            }
        }
    }
}
