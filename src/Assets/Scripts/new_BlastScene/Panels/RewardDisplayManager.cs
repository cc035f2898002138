/*
 * Downloads the public reward table and maps it with JsonUtility into the classes below. It then
 * fills parallel coin and gem text arrays, indexed by placement minus one. Places 1 to 3 show the
 * entries whose prize_for matches. Places 4 to 10 show the first "Uncommon" entry's coins and
 * gems. Every later place shows the "Common" coins with gems set to "0". Only the first element of
 * reward_data is used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;

public class RewardDisplayManager : MonoBehaviour
{
    private string apiUrl = "https://game-api.example/api/public/v0/get-all-reward/";
    public TMP_Text[] coinsTextFields;
    public TMP_Text[] gemsTextFields;

    private void Start()
    {
        StartCoroutine(GetRewards());
    }

    IEnumerator GetRewards()
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(apiUrl))
        {
            yield return webRequest.SendWebRequest();

            if (webRequest.result == UnityWebRequest.Result.ConnectionError ||
                webRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError("Error: " + webRequest.error);
            }
            else
            {
                Debug.Log("Response from server: " + webRequest.downloadHandler.text);
                // JsonUtility matches fields by exact name, so the classes below must mirror
                // response keys such as reward_data and prize_for.
                RewardData rewardData = JsonUtility.FromJson<RewardData>(webRequest.downloadHandler.text);
                DisplayRewards(rewardData);
            }
        }
    }

    private void DisplayRewards(RewardData rewardData)
    {
        // An absent or empty reward_data array is logged, and nothing is displayed.
        if (rewardData.reward_data == null || rewardData.reward_data.Length == 0)
        {
            Debug.LogError("No reward data received");
            return;
        }

        RewardInfoData[] rewards = rewardData.reward_data[0].rewards_info_data;

        // Create variables for Common and Uncommon currency
        int commonCoins = 0;
        int uncommonCoins = 0;
        int uncommonGems = 0;

        // Loop through the rewards to find Common and Uncommon information
        foreach (RewardInfoData rewardInfoData in rewards)
        {
            RewardInfo rewardInfo = rewardInfoData.reward_info;
            if (rewardInfo.title == "Common")
            {
                commonCoins = rewardInfo.currency.coins;
            }
            else if (rewardInfo.title == "Uncommon")
            {
                uncommonCoins = rewardInfo.currency.coins;
                uncommonGems = rewardInfo.currency.gems;
                // The break ends the scan at the first Uncommon entry. Common entries after it are
                // never read, and among earlier Common entries the last one wins.
                break;
            }
        }

        // Loop through the rewards to display specific prize details
        foreach (RewardInfoData rewardInfoData in rewards)
        {
            RewardInfo rewardInfo = rewardInfoData.reward_info;
            int prizeFor = rewardInfo.prize_for;

            // prize_for 1 to 3 maps to indices 0 to 2, so prize_for 2 writes coinsTextFields[1].
            // Other prize_for values are skipped, and the length checks keep short arrays in
            // range.
            if (prizeFor >= 1 && prizeFor <= 3)
            {
                int index = prizeFor - 1;
                if (index < coinsTextFields.Length && index < gemsTextFields.Length)
                {
                    coinsTextFields[index].text = rewardInfo.currency.coins.ToString();
                    gemsTextFields[index].text = rewardInfo.currency.gems.ToString();
                }
            }
        }

        // Display Uncommon values for prizeFor 4 to 10

        for (int i = 4; i <= 10; i++)
        {
            // Indices 3 through 9 all get the same Uncommon amounts. If no Uncommon entry was
            // found, they show 0.
            int index = i - 1;
            if (index < coinsTextFields.Length && index < gemsTextFields.Length)
            {
                coinsTextFields[index].text = uncommonCoins.ToString();
                gemsTextFields[index].text = uncommonGems.ToString();
            }
        }

        // Display Common values (coins only) for the remaining prizes
        for (int i = 10; i < coinsTextFields.Length; i++)
        {
            // Starting at 10 means 15 coin fields give indices 10 to 14 the common coins. The gems
            // length check also stops early when gemsTextFields is shorter.
            if (i < coinsTextFields.Length && i < gemsTextFields.Length)
            {
                coinsTextFields[i].text = commonCoins.ToString();
                gemsTextFields[i].text = "0";
            }
        }
    }

    void Update()
    {

    }
}


/// <summary>
/// JsonUtility fills only [System.Serializable] classes and their public fields, including nested
/// objects and arrays like these.
/// </summary>
[System.Serializable]
public class RewardData
{
    public int status;
    public Reward[] reward_data;
    public string message;
}

[System.Serializable]
public class Reward
{
    public string _id;
    public RewardInfoData[] rewards_info_data;
}

[System.Serializable]
public class RewardInfoData
{
    public RewardInfo reward_info;
}

[System.Serializable]
public class RewardInfo
{
    public string reward_id;
    public int prize_for;
    public string type;
    public string title;
    public string description;
    public string image_url;
    /// <summary>
    /// DisplayRewards reads only coins and gems from this object; pol and inr are deserialized but
    /// not shown here.
    /// </summary>
    public Currency currency;
    public NftCar nft_car;
}

[System.Serializable]
public class Currency
{
    public int coins;
    public int gems;
    public int pol;
    public int inr;
}
