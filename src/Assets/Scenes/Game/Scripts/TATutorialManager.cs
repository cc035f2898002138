/*
 * Runs a one-time guided tutorial. On the first visit it shows a dialogue, highlights the first
 * button and keeps the time attack button locked. After the first button is clicked, it unlocks
 * the time attack button and highlights it.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TATutorialManager : MonoBehaviour
{
    public GameObject tutorialObject; 
    public GameObject firstButtonHighlight; 
    public GameObject secondButtonHighlight; 

    public TMP_Text dialogueText; 
    public string[] dialogues; 

    public Button firstButton; 
    public Button timeAttackButton; 

    private int currentDialogueIndex = 0; 

    void Start()
    {
        if (!PlayerPrefs.HasKey("TutorialShown") || PlayerPrefs.GetInt("TutorialShown") == 0)
        {
            tutorialObject.SetActive(true); 

            timeAttackButton.interactable = false;

            StartCoroutine(TutorialSequence());

            // The shown flag is saved as soon as the sequence starts, so leaving partway through
            // still skips the tutorial next time.
            PlayerPrefs.SetInt("TutorialShown", 1);

            PlayerPrefs.Save();
        }
        else
        {
            tutorialObject.SetActive(false);
        }
    }

    private IEnumerator TutorialSequence()
    {
        dialogueText.text = dialogues[currentDialogueIndex]; 
        firstButtonHighlight.SetActive(true); 

        yield return new WaitForSeconds(2.5f);
        tutorialObject.SetActive(false); 

        firstButton.onClick.AddListener(OnFirstButtonClicked);

        // Waits for OnFirstButtonClicked to raise the index. The listener is added only after the
        // 2.5-second intro, so earlier clicks do not count.
        yield return new WaitUntil(() => currentDialogueIndex > 0);

        if (secondButtonHighlight != null)
        {
            timeAttackButton.interactable = true;

            secondButtonHighlight.SetActive(true); 
        }
    }

    private void OnFirstButtonClicked()
    {
        currentDialogueIndex++; 

        firstButtonHighlight.SetActive(false);
        // Removing the listener means this step runs only once.
        firstButton.onClick.RemoveListener(OnFirstButtonClicked);
    }

    void Update()
    {
        
    }
}
