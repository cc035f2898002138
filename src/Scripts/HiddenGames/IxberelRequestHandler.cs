/*
 * On start, posts an empty form through a WebReqHandler typed on yash and Dada, passing freshly
 * filled instances of both. It then waits for the handler's isDone flag and logs completion,
 * reading nothing from the response.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class IxberelRequestHandler : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(SendReq());
    }

    IEnumerator SendReq()
    {
        yash yasha = new()
        {
            y = "ys"
        };
        Dada dada = new()
        {
            d = "dd"
        };
        var webrequest = new WebReqHandler<yash, Dada>();
        WWWForm form = new WWWForm();
        StartCoroutine(webrequest.PostReq(yasha, dada, "www.google.com", form));
        yield return new WaitUntil(() => webrequest.isDone);
        Debug.Log("...............................................................Completed");
    }
}
public class yash
{
    public string y;
}

public class Dada
{
    public string d;
}
