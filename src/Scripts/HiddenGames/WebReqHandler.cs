/*
 * A generic coroutine helper for one HTTP request: PostReq sends a form and GetReq sends a plain
 * GET. Each adds a bearer token from GameDataManager when HasAuth is set. On success the body is
 * kept in ReturnMessage and parsed with JsonUtility into Output as T2; on failure only a log is
 * written and Output keeps its previous value. Callers poll isDone, which is set on both paths.
 */
using UnityEngine.Networking;
using UnityEngine;
using System.Collections;

public class WebReqHandler<T1, T2>
{
    public bool isDone;
    public bool HasAuth;
    public string ReturnMessage;
    public T2 Output;

    public IEnumerator PostReq(T1 InputClass, T2 OutputClass, string url, WWWForm form)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Post(url, form);
        Debug.Log("..........................................................suiiiiiiiiiiiiiiiiiiiiii");
        if (HasAuth)
        {
            webRequest.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
        }
        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            ReturnMessage = webRequest.downloadHandler.text;
            Debug.Log(ReturnMessage);
            isDone = true;
            // isDone is set before parsing, but both run in the same frame, so a waiter resuming
            // later sees Output filled.
            Output = JsonUtility.FromJson<T2>(ReturnMessage);
        }
        else
        {
            Debug.Log("Failed To Load Data");
            isDone = true;
        }
    }
    public IEnumerator GetReq(T1 InputClass, T2 OutputClass, string url)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);

        if (HasAuth)
        {
            webRequest.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
        }
        yield return webRequest.SendWebRequest();

        if (webRequest.result == UnityWebRequest.Result.Success)
        {
            ReturnMessage = webRequest.downloadHandler.text;
            isDone = true;
            Output = JsonUtility.FromJson<T2>(ReturnMessage);
        }
        else
        {
            Debug.Log("Failed To Load Data");
            isDone = true;
        }
    }
}
