/*
 * Fetches the player's reward records with a bearer token from GameDataManager and keeps only the
 * first record: its id, currency block, NFT car id and claimed status. It writes the reward
 * description into notificationText. The red dot is shown only while the stored status says
 * unclaimed. The getters return whatever the last finished request stored, so before a response
 * they give null, false or zeros. Calling ViewClaimedReward again starts another request, and its
 * values overwrite the old ones.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json.Linq;

public class RewardClaimCheck : MonoBehaviour
{
    public TextMeshProUGUI notificationText;
    private string rewardId;
    public GameObject redDot;

    private JObject rewardDetails;
    private bool isClaimed;
    private string nftCarId;

    private void Start()
    {

        ViewClaimedReward();
    }

    public void ViewClaimedReward()
    {
        StartCoroutine(CO_ViewClaimedReward());
    }

    IEnumerator CO_ViewClaimedReward()
    {
        string apiUrl = "https://game-api.example/api/private/v0/view-my-reward-details";
        using (UnityWebRequest request = UnityWebRequest.Get(apiUrl))
        {

            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            // Both a successful result and status 200 are required. Any other outcome leaves the
            // stored values and the UI as they were.
            if (request.result == UnityWebRequest.Result.Success && request.responseCode == 200)
            {
                JObject response = JObject.Parse(request.downloadHandler.text);

                JToken rewardClaimedRecords = response["rewards_claimed_records"];

                // Each check in this chain stops on a missing or wrongly typed field, so an
                // unexpected response shape ends quietly rather than throwing.
                if (rewardClaimedRecords != null && rewardClaimedRecords.Type == JTokenType.Array && rewardClaimedRecords.HasValues)
                {
                    // Only the first record is read; any later records are ignored.
                    JToken firstReward = rewardClaimedRecords[0];
                    if (firstReward != null && firstReward.Type == JTokenType.Object)
                    {
                        rewardId = firstReward["reward_id"]?.ToString();
                        JToken rewardDetailsToken = firstReward["reward_details"];
                        if (rewardDetailsToken != null && rewardDetailsToken.Type == JTokenType.Object)
                        {
                            string description = rewardDetailsToken["description"]?.ToString();


                            JToken currencyToken = rewardDetailsToken["currency"];
                            if (currencyToken != null && currencyToken.Type == JTokenType.Object)
                            {
                                // The currency object is kept whole and only read later, in
                                // GetRewardDetails.
                                rewardDetails = currencyToken as JObject;
                            }

                            JToken nftCarToken = rewardDetailsToken["nft_car"];
                            if (nftCarToken != null && nftCarToken.Type == JTokenType.Object)
                            {
                                nftCarId = nftCarToken["car_id"]?.ToString();
                            }

                            if (description != null)
                            {
                                notificationText.text = description;
                            }

                            // A missing status counts as claimed, which hides the red dot. This
                            // runs only when reward_details is an object.
                            isClaimed = firstReward["has_reward_claimed_status"]?.ToObject<bool>() ?? true;

                            if (redDot != null)
                            {
                                redDot.SetActive(!isClaimed);
                            }
                        }
                    }
                }

            }
        }
    }

    public string GetRewardId()
    {
        return rewardId;
    }

    public (int coins, int gems) GetRewardDetails(string rewardId)
    {
        // Amounts come back only for the reward id stored from the response. For example, with
        // "r1" stored, GetRewardDetails("r2") returns (0, 0). A missing coins or gems field reads
        // as 0.
        if (rewardDetails != null && rewardId == this.rewardId)
        {
            int coins = rewardDetails["coins"]?.ToObject<int>() ?? 0;
            int gems = rewardDetails["gems"]?.ToObject<int>() ?? 0;
            return (coins, gems);
        }
        return (0, 0);
    }

    public bool IsRewardClaimed()
    {
        return isClaimed;
    }

    public string GetNftCarId()
    {
        return nftCarId;
    }
}
