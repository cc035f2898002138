/*
 * Shows tutorial dialogue in a box that pauses the game. After displayDuration real seconds it
 * restores normal time, plays the box's Exit animation and hides the box. Completing the tutorial
 * saves a flag that keeps the box from appearing again.
 */
using TMPro;
using UnityEngine;

public class DialogueManager : MonoBehaviour
{
    public TMP_Text dialogueText;
    public GameObject dialogueBox;
    public Animator dialogueBoxAnimator;
    public float displayDuration = 5f;
    private Coroutine hideDialogueCoroutine;
    
    private static readonly int Exit = Animator.StringToHash("Exit");

    private void Start()
    {
        if (PlayerPrefs.GetInt("TutorialCompleted", 0) == 1)
        {
            dialogueBox.SetActive(false);
        }
    }
    
    public void ShowDialogue(string dialogue)
    {
        dialogueBox.SetActive(true);
        dialogueText.text = dialogue;

        // A new dialogue cancels the pending hide, so the earlier timer cannot close the box
        // early.
        if (hideDialogueCoroutine != null)
        {
            StopCoroutine(hideDialogueCoroutine);
        }

        Time.timeScale = 0f;
        hideDialogueCoroutine = StartCoroutine(HideDialogueAfterTime(displayDuration));
    }

    private System.Collections.IEnumerator HideDialogueAfterTime(float duration)
    {
        
        // Realtime waits are needed because timeScale is 0 here; a scaled wait would never finish.
        yield return new WaitForSecondsRealtime(duration);
        Time.timeScale = 1f;
        dialogueBoxAnimator.SetTrigger(Exit);
        // Gives the Exit animation one second to play before the box is deactivated.
        yield return new WaitForSecondsRealtime(1f);
        HideDialogue();
        dialogueBox.SetActive(false);
    }

    private void HideDialogue()
    {
        if (hideDialogueCoroutine != null)
        {
            StopCoroutine(hideDialogueCoroutine);
        }

        dialogueBox.SetActive(false);
    }
    
    public void CompleteTutorial()
    {
        PlayerPrefs.SetInt("TutorialCompleted", 1);
        PlayerPrefs.Save();
        dialogueBox.SetActive(false);
    }
}
