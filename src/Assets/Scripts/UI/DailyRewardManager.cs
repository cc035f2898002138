using UnityEngine;
using UnityEngine.UI;

public class DailyRewardManager : MonoBehaviour
{
    [SerializeField] private GameObject dailyRewardPanel; // Assign the panel in the Inspector


    /// <summary>
    /// Open daily Reward panel
    /// </summary>
    public void ShowDailyRewardPanel()
    {
        // Does nothing when no panel is assigned, so a missing reference is silently ignored.
        if (dailyRewardPanel != null)
        {
            dailyRewardPanel.SetActive(true); // Show the daily reward panel

        }
    }


}
