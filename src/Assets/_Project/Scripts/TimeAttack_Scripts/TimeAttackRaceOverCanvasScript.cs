using System.Collections;
using UnityEngine;

/// <summary>
/// Runs the win sequence and holds Home and Restart behind a wipe effect.
/// </summary>
public class TimeAttackRaceOverCanvasScript : MonoBehaviour
{
    public GameObject winCanvas;

    public GameObject wipeEffect;

    public GameObject statsPanel;

    private readonly float transitionDuration = 1.8f; // Duration of wipe effect


    public void Home()
    {
        // Each press starts its own coroutine, so repeated presses queue several Event_Home calls.
        StartCoroutine(TransitionAndAct(() =>
        {
            if (New_LevelManager.Instance != null)
            {
                New_LevelManager.Instance.Event_Home();
            }
            else
            {
                Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
            }
        }));
    }

    public void Restart()
    {
        StartCoroutine(TransitionAndAct(() =>
        {
            if (New_LevelManager.Instance != null)
            {
                New_LevelManager.Instance.Event_Restart();
            }
            else
            {
                Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
            }
        }));
    }

    private void PlayWipeEffect()
    {
        // Trigger the wipe effect object
        wipeEffect.SetActive(true);
    }

    private IEnumerator TransitionAndAct(System.Action action)
    {
        PlayWipeEffect();
        // WaitForSeconds uses scaled time, so while Time.timeScale is 0 the action never runs.
        yield return new WaitForSeconds(transitionDuration); // Wait for wipe effect
        action?.Invoke();
    }

    public void SetPlayerTime(float time)
    {
        // statsPanel must carry LevelEndStatsTimeAttack. GetComponent still finds it while the
        // panel is inactive.
        statsPanel.GetComponent<LevelEndStatsTimeAttack>().playerFinishTime = time;
    }

    public void Win()
    {
        StartCoroutine(WinCoroutine());
    }

    /// <summary>
    /// The stats panel is enabled before GetLevelEndStats is called, and the level is posted half a
    /// second after that.
    /// </summary>
    private IEnumerator WinCoroutine()
    {
        // Enable the win canvas
        winCanvas.SetActive(true);

        // Wait a short time to ensure all finish line effects are complete
        yield return new WaitForSeconds(0.5f);

        // Enable stats panel after the Win() function is called
        statsPanel.SetActive(true);

        // Notify the level manager to process stats
        New_LevelManager.Instance.GetLevelEndStats();

        // Wait for a little longer to ensure the finish line effects complete
        yield return new WaitForSeconds(0.5f);

       // Reached about one second after Win, and only if this object is still active, since
       // deactivating it stops the coroutine.
       New_LevelManager.Instance.PostTALevelAPI();
        // Log a message for debugging
        Debug.Log("Stats Panel Show");
    }

    public void FuelDeduct()
    {
        GameDataManager.instance.DeductFuel();
    }

}
