/*
 * Fills the claim pop-up from the linked DailyReward each time it is shown. The sprite at index
 * RewardDay becomes the main image, and the text lists the coins, plus the gems when RewardDay is
 * 6. DailyReward stores claimMsg before activating the pop-up, so the amounts come from the latest
 * claim.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class DailyRewardPopUp : MonoBehaviour
{
    [SerializeField] private DailyReward dailyReward;
    [SerializeField] private Image[] Images;
    private int RewardDay;
    [SerializeField]private Image MainImage;
    [SerializeField] private TextMeshProUGUI txt_ClaimedDetail;

    private void OnEnable()
    {
        RewardDay =   dailyReward.RewardDay;
        MainImage.sprite = Images[RewardDay].sprite;
        if(RewardDay == 6)
        {
            txt_ClaimedDetail.text = "Gem " + dailyReward.claimMsg.gem_rewards.ToString() + " Coins " + dailyReward.claimMsg.coin_rewards.ToString();
        }
        else
        {
            txt_ClaimedDetail.text = "Coins " + dailyReward.claimMsg.coin_rewards.ToString();
        }
       
    }
}
