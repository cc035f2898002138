/*
 * Fetches the time attack level list on Start, picks the first entry marked active, and stores its
 * level number and reward in static fields that other code can read without a reference to this
 * component. The active entry's expiry timestamp drives a once-per-second coroutine that writes
 * the remaining time to a label and to the static formattedExpiryTime until the event expires. The
 * two Select methods save the chosen game mode in PlayerPrefs, 0 for campaign and 1 for time
 * attack.
 */
using System;
using System.Collections;
using UnityEngine;
using TMPro;
using UnityEngine.Networking;
using UnityEngine.UI;

public class GetTimeAttackLevelData : MonoBehaviour
{
    public static int levelNumber;
    public static int levelReward;
    public TextMeshProUGUI remainingTimeText;

    /// <summary>
    /// Holds the latest countdown string, or "Event Expired" once time runs out, and keeps its
    /// previous value if no level is active.
    /// </summary>
    public static string formattedExpiryTime;

    private DateTime expiryDateTime;
    private bool isTimeAttackActive;

    public void Start()
    {
        GetLevelData();
    }

    public void SelectCampaignMode()
    {
        PlayerPrefs.SetInt("SelectedGameMode", 0);
    }

    public void SelectTimeAttackMode()
    {
        PlayerPrefs.SetInt("SelectedGameMode", 1);
    }
public void GetLevelData()
    {
        StartCoroutine(CO_GetTimeAttackLevelData());
        Debug.Log("GetLevelData coroutine started");
    }

    IEnumerator CO_GetTimeAttackLevelData()
    {
        string url = "https://game-api.example/api/public/v0/get-all-time-attack-level";
        using (UnityWebRequest webRequest = UnityWebRequest.Get(url))
        {
            yield return webRequest.SendWebRequest();

            // Only a Success result with status 200 is parsed; anything else logs and leaves the
            // static fields unchanged.
            if (webRequest.result == UnityWebRequest.Result.Success && webRequest.responseCode == 200)
            {
                string responseText = webRequest.downloadHandler.text;
                Debug.Log(responseText);

                ProcessLevelData(responseText);
               
            }
            else
            {
                Debug.LogError("Error fetching data: " + webRequest.error);
            }
        }
    }

    private void ProcessLevelData(string jsonResponse)
    {
        // JsonUtility needs the [Serializable] classes below, with field names matching the JSON
        // keys, and it cannot read a top-level array, so the list comes through the wrapper's
        // time_attack_data field.
        var response = JsonUtility.FromJson<TimeAttackDataResponse>(jsonResponse);

        foreach (var timeAttack in response.time_attack_data)
        {
            // If no entry is active, nothing is set and no countdown starts.
            if (timeAttack.is_active)
            {
                // Set only one active level
                levelReward = timeAttack.level_reward;
                levelNumber = timeAttack.level_number;
                // RoundtripKind keeps a trailing Z as a UTC kind, which matches the
                // DateTime.UtcNow it is later compared against.
                expiryDateTime = DateTime.Parse(timeAttack.expiry_time, null, System.Globalization.DateTimeStyles.RoundtripKind);
                isTimeAttackActive = true;

                // Start updating countdown timer
                StartCoroutine(UpdateTimeDisplay());

                break; // Exit after processing the active level
            }
        }
    }

    private IEnumerator UpdateTimeDisplay()
    {
        while (isTimeAttackActive)
        {
            var remainingTime = expiryDateTime - DateTime.UtcNow;

            if (remainingTime.TotalSeconds <= 0)
            {
                remainingTimeText.text = "Event Expired";
                formattedExpiryTime = remainingTimeText.text;
               
                isTimeAttackActive = false;
            }
            else
            {
                // Days are folded into hours so the display doesn't wrap at 24: 1 day, 3 h, 5 min,
                // 9 s shows as "27H: 5M: 9S".
                int hours = remainingTime.Days * 24 + remainingTime.Hours;
                formattedExpiryTime = $"{hours}H: {remainingTime.Minutes}M: {remainingTime.Seconds}S";
                remainingTimeText.text = formattedExpiryTime;
            }

            // After expiry the flag is false, so the loop ends after this final wait.
            yield return new WaitForSeconds(1);
        }
    }

   
}
[Serializable]
public class TimeAttackLevel
{
    public string _id;
    public string name;
    public int level_reward;
    public string winner;
    public bool is_reward_in_pol;
    public bool is_active;
    public int level_number;
    public string expiry_time;
}
[Serializable]
public class TimeAttackDataResponse
{
    public int status;
    public TimeAttackLevel[] time_attack_data;
    public string message;
}
