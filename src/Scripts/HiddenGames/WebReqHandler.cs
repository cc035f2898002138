using UnityEngine.Networking;
using UnityEngine;
using System.Collections;

public class WebReqHandler<T1, T2>
{
    public bool condition;
    public bool HasAuth;
    public string ReturnMessege;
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
            ReturnMessege = webRequest.downloadHandler.text;
            Debug.Log(ReturnMessege);
            condition = true;
            Output = JsonUtility.FromJson<T2>(ReturnMessege);
        }
        else
        {
            Debug.Log("Failed To Load Data");
            condition = true;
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
            ReturnMessege = webRequest.downloadHandler.text;
            condition = true;
            Output = JsonUtility.FromJson<T2>(ReturnMessege);
        }
        else
        {
            Debug.Log("Failed To Load Data");
            condition = true;
        }
    }
}
