using System.Collections;
using UnityEngine;

public class EnableOrDisableTutorial : MonoBehaviour
{
    [SerializeField] private GameObject tutorialPanel;

    [SerializeField] private GameObject tutorialContent;

    // Start is called before the first frame update
    private void Start()
    {

    }

    //function to automatic enable or disable by checking the player prefs
    public void ActivateTutorial()
    {
        if (!PlayerPrefs.HasKey("TutorialCompleted"))
        {
            // Seeds the key only on first run; an existing value is kept.
            PlayerPrefs.SetInt("TutorialCompleted", 0);
        }

        // A missing TutorialPlayed key reads as 0, so the panel shows until a skip sets it to 1.
        if (PlayerPrefs.GetInt("TutorialPlayed") == 0)
        {
            StartCoroutine(CO_EnableTutorial());
        }
        else
        {
            tutorialPanel.SetActive(false);
        }
    }

    //coroutine to show the tutorial panel after a short delay
    private IEnumerator CO_EnableTutorial()
    {
        yield return new WaitForSeconds(1f);
        tutorialPanel.SetActive(true);
    }

    //function to play the tutorial through the button
    public void PlayTutorial()
    {
        // Resetting both flags lets the panel and the dialogue triggers show again.
        PlayerPrefs.SetInt("TutorialCompleted", 0);
        PlayerPrefs.SetInt("TutorialPlayed", 0);
        tutorialContent.SetActive(true);
    }

    //function to skip the tutorial through the button
    public void SkipTutorial()
    {
        PlayerPrefs.SetInt("TutorialPlayed", 1);
        PlayerPrefs.SetInt("TutorialCompleted", 1);

        // Flags are set first so the selection screen reads the skipped state.
        FindObjectOfType<SelectionScreenCanvas>().CheckTutorialStatus();

        tutorialContent.SetActive(false);
    }
}
