/*
 * Shows the end-of-race result. SetPlayerTime and SetAITime fill the time lines, and Win or Loose
 * shows one of the two panels with the first starCount stars lit and the rank. AI times fill the
 * t_AiTimes slots in call order, and calls beyond the last slot are dropped.
 */
using TMPro;
using UnityEngine;

// The race-over view (Resources "UI/RaceOverCanvas") that FinishLine fills: the times, then a win or a loss with stars and the player's place.
public class RaceOverCanvasScript : MonoBehaviour
{
    public GameObject winPanel;
    public GameObject loosePanel;
    public GameObject[] stars;
    public TMP_Text t_Rank;
    public TMP_Text t_PlayerTime;
    public TMP_Text[] t_AiTimes;

    private int aiTimesShown;

    public void SetPlayerTime(float time)
    {
        t_PlayerTime.text = TimeText(time);
    }

    public void SetAITime(GameObject aiCar, float time)
    {
        if (aiTimesShown < t_AiTimes.Length)
        {
            t_AiTimes[aiTimesShown++].text = aiCar.GetComponent<AICar>().AiProfileName + " " + TimeText(time);
        }
    }

    public void Win(int starCount, int rank)
    {
        Show(true, starCount, rank);
    }

    public void Loose(int starCount, int rank)
    {
        Show(false, starCount, rank);
    }

    private void Show(bool won, int starCount, int rank)
    {
        winPanel.SetActive(won);
        loosePanel.SetActive(!won);
        for (int i = 0; i < stars.Length; i++)
        {
            // A starCount of 0 or less lights no star, and one of at least stars.Length lights
            // them all.
            stars[i].SetActive(i < starCount);
        }
        t_Rank.text = rank.ToString();
    }

    private static string TimeText(float time)
    {
        // For 125.7 seconds, 125.7 / 60 floors to 2 and 125.7 % 60 floors to 5, giving "02:05".
        // From 100 minutes on, the minutes print with three digits.
        return string.Format("{0:00}:{1:00}", Mathf.FloorToInt(time / 60), Mathf.FloorToInt(time % 60));
    }
}
