/*
 * Sends sign-up and login forms, built from the input fields, to the server and shows the server's
 * reply in a status label. Each public method starts a coroutine that posts a form to baseUrl plus
 * a route and waits for the response. On success it shows the "message" field of the JSON body,
 * and otherwise it shows a fixed failure text. Both requests use the same email and password
 * fields and the same game value.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class AuthManager : MonoBehaviour
{
    /// <summary>
    /// The routes "/signUp" and "/login" are joined to this by plain concatenation, so a trailing
    /// slash here produces a double slash.
    /// </summary>
    public string baseUrl = "";
    public string registerWith = "1";
    public string loginWith = "1";
    public string game = "racecade";

    public TMP_InputField usernameField;
    public TMP_InputField emailField;
    public TMP_InputField passwordField;


    public TextMeshProUGUI signUpStatusText;
    public TextMeshProUGUI loginStatusText;



    public void RegisterNewUser()
    {
        StartCoroutine(RegisterUserCoroutine());
    }
    IEnumerator RegisterUserCoroutine()
    {
        string url = baseUrl + "/signUp";

        WWWForm form = new WWWForm();
        // The username field is not sent; the sign-up form carries only email, password,
        // registerWith and game.
        form.AddField("email", emailField.text);
        form.AddField("password", passwordField.text);
        form.AddField("registerWith", registerWith);
        form.AddField("game", game);

        using var www = UnityWebRequest.Post(url, form);

        yield return www.SendWebRequest();

        // Result.Success excludes HTTP error codes, so a 4xx or 5xx reply goes to the else branch
        // and its body is never shown.
        if (www.result == UnityWebRequest.Result.Success)
        {
            print(www.downloadHandler.text);
            var json = JSON.Parse(www.downloadHandler.text);
            string messageValue = json["message"].Value;
            signUpStatusText.text = messageValue;
        }
        else
        {
            Debug.Log(www.error);
            signUpStatusText.text = "Signup failed! Please try again";
        }
    }

        public void LoginUser()
    {
        StartCoroutine(LoginUserCoroutine());
    }
    IEnumerator LoginUserCoroutine()
    {
        string url = baseUrl + "/login";

        WWWForm form = new WWWForm();
        form.AddField("email", emailField.text);
        form.AddField("password", passwordField.text);
        form.AddField("loginWith", loginWith);
        form.AddField("game", game);

        using var www = UnityWebRequest.Post(url, form);

        yield return www.SendWebRequest();

        if (www.result == UnityWebRequest.Result.Success)
        {
            print(www.downloadHandler.text);
            var json = JSON.Parse(www.downloadHandler.text);
            string messageValue = json["message"].Value;
            loginStatusText.text = messageValue;
        }
        else
        {
            Debug.Log(www.error);
            loginStatusText.text = "Login failed! Please try again";
        }
    }
}
