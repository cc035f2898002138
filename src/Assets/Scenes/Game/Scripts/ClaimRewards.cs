/*
 * Handles the claim-reward button. If the reward is still unclaimed, it fills the reward panel
 * with coin, gem and optional car-card details from RewardClaimCheck, opens the panel, and posts
 * the reward id to the server with the player's bearer token. On a 201 response the button is
 * locked as claimed, and after a pause the player data is refreshed and the claimed reward is
 * shown. On any failure the panel and notification close and a message appears.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ClaimRewards : MonoBehaviour
{
    public RewardClaimCheck rewardClaimCheck;
    public TextMeshProUGUI buttonText;
    public Button claimButton;
    public TextMeshProUGUI gemsText;
    public TextMeshProUGUI coinsText;
    public GameObject rewardPanel;
    public GameObject gemRewardObject;
    public GameObject coinRewardObject;
    public GameObject nftRewardObject;
    public GameObject notificationObject;
    public Button claimAllButton;
    public Image carCardImage; 
   
    void Start()
    {
        claimAllButton.gameObject.SetActive(false);
    }


    public void OnClaimButtonClicked()
    {
     
        // For a reward that is already claimed, only the button and a message are updated; no
        // request is sent.
        if (rewardClaimCheck.IsRewardClaimed())
        {
            MessageManager.Instance.ShowMessage("Reward has already been claimed."); 
            buttonText.text = "Claimed";
            Debug.Log("Reward has already been claimed.");
            claimButton.interactable = false;
            return;
        }

        string rewardId = rewardClaimCheck.GetRewardId();

        if (!string.IsNullOrEmpty(rewardId))
        {
           
            // The details are filled in and the request started before the panel is shown, so the
            // panel opens with its text already set.
            DisplayRewardDetails(rewardId);
            ClaimReward(rewardId);
            rewardPanel.SetActive(true);
            notificationObject.SetActive(true);
            claimAllButton.gameObject.SetActive(true);
          
        }
        else
        {
            Debug.LogError("Reward ID is not available.");
            claimAllButton.gameObject.SetActive(false);
        }
    }

    void DisplayRewardDetails(string rewardId)
    {
        var (coins, gems) = rewardClaimCheck.GetRewardDetails(rewardId);
        
        coinsText.text = $"Coins: {coins}";
        gemsText.text = $"Gems: {gems}";

        string nftCarId = rewardClaimCheck.GetNftCarId();
        // An empty or missing car id hides the car-card object.
        if (!string.IsNullOrEmpty(nftCarId))
        {
            DisplayNftCar(nftCarId);
            nftRewardObject.SetActive(true);
        }
        else
        {
            nftRewardObject.SetActive(false);
        }
    }
    
    void DisplayNftCar(string carId)
    {
        // Looks for the first car in SpawnManager.Instance.Cars with a matching id. If none
        // matches, or either sprite reference is null, the card keeps its previous sprite.
        foreach (var car in SpawnManager.Instance.Cars)
        {
            if (car.id == carId)
            {
                if (carCardImage != null && car.carCard != null)
                {
                    carCardImage.sprite = car.carCard;
                }
                break;
            }
        }
    }

    public void ClaimReward(string rewardId)
    {
        StartCoroutine(CO_ClaimReward(rewardId));
    }

    IEnumerator CO_ClaimReward(string rewardId)
    {
        string apiUrl = "https://game-api.example/api/private/v0/claim-reward";
        WWWForm form = new WWWForm();
        form.AddField("reward_id", rewardId);

        using (UnityWebRequest www = UnityWebRequest.Post(apiUrl, form))
        {
            www.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return www.SendWebRequest();

            // Needs both a transport-level success and status code 201; any other code, including
            // 200, counts as a failure.
            if (www.result == UnityWebRequest.Result.Success && www.responseCode == 201)
            {
                Debug.Log("Reward claimed successfully.");
                buttonText.text = "Claimed";
                claimButton.interactable = false;
                // The panel stays open for 5.5 seconds before the UI refresh and the switch to the
                // claimed-reward view.
                yield return new WaitForSeconds(5.5f);
                GameDataManager.instance.RefreshUI();
                rewardPanel.SetActive(false);
                rewardClaimCheck.ViewClaimedReward();
            }
            else
            {
                Debug.LogError("Failed to claim reward: " + www.error);
                rewardPanel.SetActive(false);
                notificationObject.SetActive(false);
                MessageManager.Instance.ShowMessage("Reward could not be claimed.");
            }
        }
    }
}
