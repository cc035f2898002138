/*
 * When the player enters this 2D trigger, DialogueManager marks the tutorial as completed, saving
 * the flag and hiding the dialogue box.
 */
using UnityEngine;

public class TutorialOver : MonoBehaviour
{
    [SerializeField] private DialogueManager dialogueManager;
    
    private void OnTriggerEnter2D(Collider2D collision)
    {
       
        if (collision.CompareTag("Player"))
        {
            if (dialogueManager != null)
            {
                dialogueManager.CompleteTutorial();
            }
        }
    }
}
