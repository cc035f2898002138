using UnityEngine;
using TMPro;

public class MessageCanvas : MonoBehaviour
{
    public TMP_Text messageText;

    public void SetMessage(string message)
    {
        messageText.text = message;
    }

    // Method to close the UI element
    public void Close()
    {
        // Destroys the whole object, so an instance cannot be reused after closing.
        Destroy(gameObject);
    }
}
