using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// This class represents the UI panel for player to get daily reward and sends request to claim reward.
/// </summary>
public class DailyReward : MonoBehaviour
{
    [SerializeField]
    private Button ClaimButton;
        //response from API.
    public ClaimedMsg claimMsg;


        #region claimPnael
    [SerializeField]
    private Image[] img_Rewards;
    [SerializeField]
    private Image Glow;
    [SerializeField] private Color g;    //Color for progress Rewards.

    public int RewardDay;

    [SerializeField]
    private GameObject PopUp;
    private void OnEnable()
    {
        // The panel contents are only filled once the "Loaded" pref is 1.
        if(PlayerPrefs.GetInt("Loaded") == 1)
        {
            Init();
            if (GameDataManager.instance.CanClaimDailyReward())
            {
                gameObject.SetActive(true);
            }
        }
    }


    /// <summary>
    /// Initializing whole panels of reward using the result of API.
    /// </summary>
   private void Init()
    {
        // reward_day indexes img_Rewards directly, so it must lie within 0..img_Rewards.Length-1.
        // Slot 6 is the large final slot and gets scale 1.45 instead of 0.7.
        RewardDay = GameDataManager.instance.DataHolder.data.reward_day;
        Glow.transform.position = img_Rewards[RewardDay].transform.position;
        Glow.transform.localScale = RewardDay == 6 ? new Vector3(1.45f, 1.45f, 1) : new Vector3(0.7f, 0.7f, 1);
        // Slots before the current day are tinted with g, so reward_day 3 tints slots 0, 1 and 2.
        for (int i = 0; i < RewardDay; ++i)
        {
            img_Rewards[i].color = g;
        }
        StartCoroutine(GetRewardData());
    }

    /// <summary>
    /// This enumerator waits for the request to GET all the daily rewards.
    /// </summary>
    /// <returns></returns>
    private IEnumerator GetRewardData()
    {
        // Once the request finishes, whatever its result, the button's interactivity is set from
        // CanClaimDailyReward.
        using (UnityWebRequest request = UnityWebRequest.Get(GameDataManager.instance.Link.Link_AllDailyRewards()))
        {
            request.SetRequestHeader("Authorization", "BEARER " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();
           if(GameDataManager.instance.CanClaimDailyReward())
                ClaimButton.interactable = true;
           else
                ClaimButton.interactable = false;
        }
    }

    /// <summary>
    /// This function calls at button click. It checks if player can claim the reward or not.
    /// </summary>
    public void ClaimReward()
    {
        // The local check runs before any request is sent. If it fails, the button is disabled.
        if (GameDataManager.instance.CanClaimDailyReward())
        {
            StartCoroutine(ClaimTodayReward());
        }
        else
        {
            Debug.Log("Can't Claim Now");
            ClaimButton.interactable = false;
        }
    }

    /// <summary>
    /// This enumerator sends request to claim daily reward.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ClaimTodayReward()
    {
        using (UnityWebRequest request = UnityWebRequest.Get(GameDataManager.instance.Link.Link_Claim_DailyReward()))
        {
            request.SetRequestHeader("Authorization", "BEARER " + GameDataManager.instance.GetToken());
            
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
             
                var json = request.downloadHandler.text;
           
                // JsonUtility matches ClaimedMsg fields to JSON keys by name. Missing keys stay at
                // their defaults.
                claimMsg = JsonUtility.FromJson<ClaimedMsg>(json);
                PopUp.SetActive(true);

                ClaimButton.interactable = false;
                Debug.Log("Reward Claimed" + json);
                // The reward only shows in player data and the UI after this refresh.
                GameDataManager.instance.RefreshUI();  //Once the reward has claimed refreshed the player data and uI of the game
            }
            else
            {
                // A failed claim also disables the button. It becomes interactable again only when
                // GetRewardData runs, which Init starts.
                ClaimButton.interactable = false;
                Debug.Log("Can't Claim Now");
            }
        }
    }


    /// <summary>
    /// Model for Daily Reward
    /// </summary>
    [Serializable]
    private class Reward
    {
        public string _id;
        public int day;
        public int coin_reward;
        public int gem_reward;
    }

    [Serializable]
    private class D_Reward
    {
        public int status;
        public bool success;
        /// <summary>
        /// Inside DailyReward, Reward resolves to the nested private class, not the top-level
        /// Reward that RewardDisplayManager uses.
        /// </summary>
        public Reward[] dailyrewards;
    }

    [Serializable]
    public class ClaimedMsg
    {
        public int status;
        public bool success;
        public int reward_claimed_for_day;
        public string reward_claimed_at;
        public int coin_rewards;
        public int gem_rewards;
    }
    #endregion
  
}
