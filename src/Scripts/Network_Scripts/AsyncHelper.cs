using UnityEngine.Networking;
using System.Threading.Tasks;
using UnityEngine;

public class AsyncHelper
{
    /// <summary>
    /// Returns (object, status code), reversing the order from PostTask.
    /// </summary>
    public async Task<(T, int)> PostReq<T>(string url, T exitClass, WWWForm form)
    {
        Debug.Log("111111111111111111111111111111111111111111111111111111");
        var result = await PostTask(url, exitClass, form); //this will make the request to the server asynchronously and wait for it to be completed
        Debug.Log("222222222222222222222222222222222222222222222222222222");
        return (result.Item2, result.Item1); //this will return the converted JSON object and the status code.
    }
    public async Task<(T, int)> GetReq<T>(string url, T exitClass)
    {

        var result = await GetTask(url, exitClass); //this will make the request to the server asynchronously and wait for it to be completed
        return (result.Item2, result.Item1); //this will return the converted JSON object and the status code.
    }
    async Task<(int, T, string)> GetTask<T>(string url, T exitClass)
    {
        using UnityWebRequest webRequest = UnityWebRequest.Get(url); //this will create a get request to the url
        var Operation = webRequest.SendWebRequest(); //this will send the request to the server
        // Polls once per continuation with Task.Yield instead of awaiting the operation directly.
        while (!Operation.isDone)
        {
            await Task.Yield();
        }
        if (webRequest.result == UnityWebRequest.Result.Success) //this will check if the request was successful
        {
            var code = (int)webRequest.responseCode;
            // Only 200 counts as success; other 2xx codes fall through to 400.
            if (code == 200)
            {
                string text = webRequest.downloadHandler.text;
                // JsonUtility needs T to be a serializable class or struct.
                exitClass = JsonUtility.FromJson<T>(text); //this will convert the JSON object to the class object
                return (code, exitClass, text);
            }
        }
        // Network errors and non-200 responses are all reported as 400, and the passed-in
        // exitClass is returned unchanged. The real code is not returned.
        return (400, exitClass, "There is An Error Check The Creds"); //this will return status 400 if the request was not successful

    }

    async Task<(int, T, string)> PostTask<T>(string url, T exitClass, WWWForm form)
    {
        Debug.Log("33333333333333333333333333333333333333333333333333333");
        using UnityWebRequest webRequest = UnityWebRequest.Post(url, form); //this will create a post request to the url
        var Operation = webRequest.SendWebRequest(); //this will send the request to the server
        Debug.Log("444444444444444444444444444444444444444444444444444444");
        while (!Operation.isDone)
        {
            await Task.Yield();
        }
        Debug.Log("5555555555555555555555555555555555555555555555555555555");
        if (webRequest.result == UnityWebRequest.Result.Success) //this will check if the request was successful
        {
            var code = (int)webRequest.responseCode;
            if (code == 200)
            {
                string text = webRequest.downloadHandler.text;
                exitClass = JsonUtility.FromJson<T>(text); //this will convert the JSON object to the class object
                return (code, exitClass, text);
            }
        }
        return (400, exitClass, "There is An Error Check The Creds"); //this will return status 400 if the request was not successful
    }
}
