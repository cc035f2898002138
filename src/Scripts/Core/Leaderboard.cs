using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// JsonUtility needs [Serializable] here, and field names must match the JSON keys exactly,
/// including best_time.
/// </summary>
[System.Serializable]
public class PlayerLeaderboardData
{
    public int rank;
    public string username;
    public float best_time;
}

[System.Serializable]
public class LeaderboardResponse
{
    public bool success;
    public PlayerLeaderboardData[] data;
}

/// <summary>
/// Fetches the time-attack leaderboard, fills up to ten rows, shows the player's own row when
/// outside them, and reveals a reward chosen by rank.
/// </summary>
public class Leaderboard : MonoBehaviour
{

    // Leaderboard
    [SerializeField] TextMeshProUGUI[] rankTexts;
    [SerializeField] TextMeshProUGUI[] usernameTexts;
    [SerializeField] TextMeshProUGUI[] timeTexts;
    [SerializeField] TextMeshProUGUI playerRankText;
    [SerializeField] TextMeshProUGUI playerUsernameText;
    [SerializeField] TextMeshProUGUI playerTimeText;
    [SerializeField] TextMeshProUGUI remainingTimeText;

    // Rewards
    [SerializeField] GameObject legendaryReward;
    [SerializeField] GameObject epicReward;
    [SerializeField] GameObject rareReward;
    [SerializeField] GameObject[] uncommonRewards;
    [SerializeField] GameObject commonReward;

    // Reward animations
    [SerializeField] Animator legendaryAnimator;
    [SerializeField] Animator epicAnimator;    
    [SerializeField] Animator rareAnimator;
    [SerializeField] Animator[] uncommonAnimators;
    [SerializeField] Animator commonAnimator;

    private string currentUsername;
    [SerializeField] GameObject panel;

    private GameObject currentActiveReward;

    [SerializeField] Button nextButton;
    [SerializeField] TextMeshProUGUI nextButtonText;

    [SerializeField] GameObject[] rewardBackGlows;
    private GameObject currentActiveBackGlow;


    private void Start()
    {
        // The request completes on a later frame, so commonReward is hidden before any result can
        // show a reward.
        OpenLeaderboard();
        commonReward.SetActive(false);

        // Animators are paired with rewards by index, so uncommonAnimators must be at least as
        // long as uncommonRewards.
        for (int i = 0; i < uncommonRewards.Length; i++)
        {
            if (uncommonAnimators[i] == null)
            {
                Debug.LogWarning("Uncommon reward " + uncommonRewards[i].name + " is missing an Animator component");
            }
        }
    }


    public void OpenLeaderboard()
    {
        StartCoroutine(CO_OpenLeaderBoard());
    }    
    /// <summary>
    /// Sends the level's leaderboard request with the bearer token from GameDataManager. Only a
    /// successful result with code 200 is parsed.
    /// </summary>
    IEnumerator CO_OpenLeaderBoard()
    {
        string url = $"https://game-api.example/api/private/v0/get-leaderboard-time-attack-level/{GetTimeAttackLevelData.levelNumber}";
        using (UnityWebRequest request = UnityWebRequest.Get(url))
        {
            request.SetRequestHeader("Authorization", "Bearer " + GameDataManager.instance.GetToken());
            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                if (request.responseCode == 200)
                {
                    LeaderboardResponse result = JsonUtility.FromJson<LeaderboardResponse>(request.downloadHandler.text);
                    if (result.success)
                    {
                        // Must run before the lookup below, because it sets currentUsername.
                        DisplayLeaderboard(result);
                        PlayerLeaderboardData me = result.data.FirstOrDefault(player => player.username == currentUsername);
                        if (me != null)
                        {
                            // Rank 1 is legendary, 2 epic, 3 rare, 4 to 10 uncommon, and anything
                            // higher common. A rank of 0 or less also falls into uncommon.
                            ShowReward(me.rank == 1 ? "legendary" : me.rank == 2 ? "epic" : me.rank == 3 ? "rare" : me.rank <= 10 ? "uncommon" : "common");
                        }
                        Debug.Log(request.downloadHandler.text);
                    }
                    else
                    {
                        Debug.LogError("Leaderboard data not successfully retrieved.");
                    }
                }
                else
                {
                    Debug.LogError(request.error);
                }
            }
            else
            {
                Debug.LogError(request.error);
            }
        }
    }

    private void DisplayLeaderboard(LeaderboardResponse leaderboard)
    {
        remainingTimeText.text = GetTimeAttackLevelData.formattedExpiryTime;

        // Matches the exact text from GetTimeAttackLevelData. An expired event disables Next and
        // blanks the timer text.
        if (remainingTimeText.text == "Event Expired")
        {
            nextButtonText.text = "Event Expired";
            nextButton.interactable = false;
            remainingTimeText.text = "";
        }
        else
        {
            nextButtonText.text = "Next";
            nextButton.interactable = true;
        }

        // The clearing loop below indexes up to 9, so the three text arrays need at least 10
        // entries each.
        int count = Mathf.Min(10, leaderboard.data.Length);
        currentUsername = GameDataManager.instance.DataHolder.data.username;

        for (int i = 0; i < count; i++)
        {
            if (rankTexts[i] != null && usernameTexts[i] != null && timeTexts[i] != null)
            {
                rankTexts[i].text = leaderboard.data[i].rank.ToString();
                usernameTexts[i].text = leaderboard.data[i].username;
                timeTexts[i].text = leaderboard.data[i].best_time.ToString("F1") + " sec";
            }
        }

        // Clear any unused rank, username, and time slots
        for (int i = count; i < 10; i++)
        {
            if (rankTexts[i] != null && usernameTexts[i] != null && timeTexts[i] != null)
            {
                rankTexts[i].text = "";
                usernameTexts[i].text = "";
                timeTexts[i].text = "";
            }
        }

        // Check if the current player is in the top 10
        bool isInTop10 = leaderboard.data.Take(count).Any(player => player.username == currentUsername);

        if (!isInTop10)
        {
            // If the player is not in the data at all, the player row keeps whatever text it had
            // before.
            foreach (PlayerLeaderboardData player in leaderboard.data)
            {
                if (player.username == currentUsername)
                {
                    if (playerRankText != null && playerUsernameText != null && playerTimeText != null)
                    {
                        playerRankText.text = player.rank.ToString();
                        playerUsernameText.text = player.username;
                        playerTimeText.text = player.best_time.ToString("F1") + " sec";

                        // Enable the commonReward Image only if the player is not in the top 10
                        Image commonRewardImage = commonReward.GetComponentInParent<Image>();
                        if (commonRewardImage != null)
                        {
                            commonRewardImage.enabled = player.rank > 10; // Only enable if rank is greater than 10
                        }
                    }
                    break;
                }
            }
        }
        else
        {
            // Clear the player's position fields if they are in the top 10
            if (playerRankText != null && playerUsernameText != null && playerTimeText != null)
            {
                playerRankText.text = "";
                playerUsernameText.text = "";
                playerTimeText.text = "";
            }
        }
    }

    public void OpenGarage()
    {
        New_CanvasManager.instance.GarageUpdate();
        New_CanvasManager.instance.GarageCanvas(true);        
    }


    // Method to show a specific reward type and hide others
    public void ShowReward(string rewardType)
    {
        // Acts as a toggle: calling twice with the same type hides the reward again. Glow indices
        // 0 to 3 map to legendary, epic, rare and common.
        GameObject rewardToShow = null;
        Animator animatorToPlay = null;
        int backGlowIndex = -1;

        switch (rewardType.ToLower())
        {
            case "legendary":
                rewardToShow = legendaryReward;
                animatorToPlay = legendaryAnimator;
                backGlowIndex = 0;
                break;
            case "epic":
                rewardToShow = epicReward;
                animatorToPlay = epicAnimator;
                backGlowIndex = 1;
                break;
            case "rare":
                rewardToShow = rareReward;
                animatorToPlay = rareAnimator;
                backGlowIndex = 2;
                break;
            case "uncommon":
                // Uncommon rewards are toggled as a group and never touch the back glows.
                ToggleUncommonRewards();
                return;
            case "common":
                rewardToShow = commonReward;
                animatorToPlay = commonAnimator;
                backGlowIndex = 3;
                break;
            default:
                Debug.LogWarning("Invalid reward type specified.");
                return;
        }

        // Disable the currently active reward if it exists
        if (currentActiveReward != null && currentActiveReward != rewardToShow)
        {
            currentActiveReward.SetActive(false);
            // Disable the Animator attached to the currently active reward
            Animator currentAnimator = currentActiveReward.GetComponent<Animator>();
            if (currentAnimator != null)
            {
                currentAnimator.enabled = false;
            }
        }

        // Toggle the active state of the GameObject
        bool isActive = rewardToShow.activeSelf;
        rewardToShow.SetActive(!isActive);

        // Update the currently active reward
        currentActiveReward = rewardToShow.activeSelf ? rewardToShow : null;

        // Play the animation if the reward is not already active
        if (animatorToPlay != null)
        {
            if (!isActive)
            {
                animatorToPlay.enabled = true;
                // The animator must have a "Show" trigger.
                animatorToPlay.SetTrigger("Show"); // Assumes animation is set to "Show"
            }
            else
            {
                // If the reward is active, disable the Animator
                animatorToPlay.enabled = false;
            }
        }

        // Handle back glows
        if (backGlowIndex >= 0 && backGlowIndex < rewardBackGlows.Length)
        {
            // Disable the currently active back glow if it exists
            if (currentActiveBackGlow != null)
            {
                currentActiveBackGlow.SetActive(false);
            }

            // Enable the specified back glow only if the reward is active
            if (rewardToShow.activeSelf)
            {
                currentActiveBackGlow = rewardBackGlows[backGlowIndex];
                currentActiveBackGlow.SetActive(true);
            }
            else
            {
                currentActiveBackGlow = null; // Clear current back glow if reward is deactivated
            }
        }
    }





    // Method to toggle visibility of all uncommon rewards
    private void ToggleUncommonRewards()
    {
        // If there's a currently active reward that is not one of the uncommon rewards, deactivate it
        if (currentActiveReward != null && !uncommonRewards.Contains(currentActiveReward))
        {
            currentActiveReward.SetActive(false);
        }

        // Toggle visibility for all uncommon rewards
        foreach (GameObject uncommonReward in uncommonRewards)
        {
            bool isActive = uncommonReward.activeSelf;

            // Toggle the active state of the GameObject
            uncommonReward.SetActive(!isActive);

            // Play the animation if the reward is being shown
            if (!isActive)
            {
                // Pairs each reward with its animator by position. A duplicated object would
                // always resolve to its first index.
                int index = System.Array.IndexOf(uncommonRewards, uncommonReward);
                uncommonAnimators[index].Play("Show", 0, 0f);
            }
        }

        // Reset currentActiveReward since all uncommon rewards can be toggled independently
        currentActiveReward = null;
    }

    // Method to handle clicks on uncommon reward buttons
    public void OnUncommonRewardButtonClick(int index)
    {
        if (index < 0 || index >= uncommonRewards.Length)
        {
            Debug.LogError("Invalid index for uncommon reward button.");
            return;
        }

        GameObject selectedReward = uncommonRewards[index];

        // Deactivate all uncommon rewards except the selected one
        bool isActive = selectedReward.activeSelf;
        foreach (GameObject uncommonReward in uncommonRewards)
        {
            uncommonReward.SetActive(false);
        }

        // Toggle the active state of the selected reward
        selectedReward.SetActive(!isActive);

        // Play the animation if the reward is being shown
        if (!isActive)
        {
            // The animator comes from the hierarchy here, not from uncommonAnimators.
            Animator animator = selectedReward.GetComponentInParent<Animator>();
            if (animator != null)
            {
                animator.ResetTrigger("Show"); // Reset the trigger to avoid issues
                animator.SetTrigger("Show");
            }
            else
            {
                Debug.LogWarning("Animator not found for uncommon reward at index " + index);
            }
        }

        // Update the currently active reward
        currentActiveReward = selectedReward.activeSelf ? selectedReward : null;
    }

    public void OnCommonRewardBoxClick()
    {
        if (currentActiveReward != null && currentActiveReward != commonReward)
        {
            currentActiveReward.SetActive(false);
        }

        bool isActive = commonReward.activeSelf;
        commonReward.SetActive(!isActive);

        currentActiveReward = isActive ? null : commonReward;

        if (!isActive)
        {
            commonAnimator?.Play("Show", 0, 0f);
        }
    }

    /// <summary>
    /// Changes only the glow, not any reward object. Clicking the active index keeps it on.
    /// </summary>
    public void OnRewardClick(int index)
    {
        if (index < 0 || index >= rewardBackGlows.Length)
        {
            Debug.LogError("Invalid index for reward click.");
            return;
        }

        // Disable the currently active back glow if it exists
        if (currentActiveBackGlow != null)
        {
            currentActiveBackGlow.SetActive(false);
        }

        // Enable the selected back glow
        GameObject selectedBackGlow = rewardBackGlows[index];
        selectedBackGlow.SetActive(true);
        currentActiveBackGlow = selectedBackGlow;
    }






}
