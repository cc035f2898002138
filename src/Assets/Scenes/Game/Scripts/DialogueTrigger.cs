/*
 * Shows its dialogue through DialogueManager when an object tagged Player enters its 2D trigger,
 * unless the tutorial is already completed.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class DialogueTrigger : MonoBehaviour
{
    public DialogueManager dialogueManager;
    [TextArea]
    public string dialogue;
    
    private void Start()
    {
        if (PlayerPrefs.GetInt("TutorialCompleted", 0) == 1)
    {
        // Deactivating the object stops its trigger callbacks, so no dialogue fires after the
        // tutorial.
        gameObject.SetActive(false); 
    }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            dialogueManager.ShowDialogue(dialogue);
        }
    }
}
