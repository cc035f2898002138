/*
 * Stats panel for the time attack end screen; on enable it finds the scene's Countdown and plays
 * the "StatsPanel" animation state.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelEndStatsTimeAttack : MonoBehaviour
{

    [SerializeField] LevelEndFieldClass[] DisplayArray;
    [SerializeField] Countdown countdown; // Reference to the Countdown script
    /// <summary>
    /// Stays -1 until the race-over canvas calls SetPlayerTime.
    /// </summary>
    public float playerFinishTime = -1;

    bool statsUpdated = false;
    void OnEnable()
    {
        countdown = FindObjectOfType<Countdown>();

        Animator PanelAnimator = GetComponent<Animator>();
        if (PanelAnimator != null)
        {
            PanelAnimator.Play("StatsPanel");
        }
    }

    void Update()
    {
        if (statsUpdated)
        {
            return;
        }
    }
}
