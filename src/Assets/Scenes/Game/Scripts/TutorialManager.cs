/*
 * Steps through the dialogues array one line per click of nextButton. The last line is shown in a
 * larger font, and the next click after it deactivates the object. Nothing runs once the tutorial
 * is completed.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    public float changeInterval = 5f;
    public int defaultFontSize = 20; 
    public int lastTextFontSize = 36;
    public TMP_Text dialogueText;
    public string[] dialogues;
    public Button nextButton; 

    private int currentDialogueIndex = 0;

    void Start()
    {
        // A missing key reads as 0, so a new player sees the dialogues.
        if (PlayerPrefs.GetInt("TutorialCompleted") == 0)
        {
            if (dialogues.Length > 0)
            {
                nextButton.onClick.AddListener(OnNextButtonClicked);
                ShowCurrentDialogue();
            }
            else
            {
                Debug.LogError("No dialogues set in the array.");
            }
        } 
    }
    
    void OnNextButtonClicked()
    {
        // With 3 dialogues, the third click raises the index to 3, past the end, so the sequence
        // closes instead of showing text.
        currentDialogueIndex++;
        if (currentDialogueIndex < dialogues.Length)
        {
            ShowCurrentDialogue();
        }
        else
        {
            EndDialogueSequence();
        }
    }

    void ShowCurrentDialogue()
    {
        dialogueText.text = dialogues[currentDialogueIndex];
        
        if (currentDialogueIndex == dialogues.Length - 1)
        {
            dialogueText.fontSize = lastTextFontSize;
        }
        else
        {
            dialogueText.fontSize = defaultFontSize;
        }
    }

    void EndDialogueSequence()
    {
        gameObject.SetActive(false);
    }
}
