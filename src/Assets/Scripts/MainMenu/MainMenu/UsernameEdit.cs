using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UsernameEdit : MonoBehaviour
{
    public TextMeshProUGUI usernameText;  // Non-editable username display
    public TMP_InputField usernameInput;  // Editable input field
    public Button editButton;             // Button to enable editing

    public PlayerProfile playerProfile;   // Reference to saving function

    void Start()
    {
        usernameInput.gameObject.SetActive(false); // Hide input initially

        editButton.onClick.AddListener(EnableEditing);
        // onSubmit fires when Enter is pressed in the field.
        usernameInput.onSubmit.AddListener(SaveUsername); // Save on Enter key
    }

    void EnableEditing()
    {
        usernameInput.text = usernameText.text;  // Copy current username
        usernameText.gameObject.SetActive(false); // Hide text
        usernameInput.gameObject.SetActive(true);  // Show input field
        usernameInput.ActivateInputField();        // Focus on input
    }

    void SaveUsername(string newUsername)
    {
        // Stored locally first, so the new name persists even if the server call fails; Logout
        // deletes this key.
        PlayerPrefs.SetString("UserName", newUsername); // Save new username
        PlayerPrefs.Save();

        usernameText.text = newUsername; // Update text UI
        usernameInput.gameObject.SetActive(false); // Hide input
        usernameText.gameObject.SetActive(true); // Show text

        if (playerProfile != null)
        {
            // SendUserName posts the text of PlayerProfile.usernameText, not newUsername.
            playerProfile.SendUserName(); // Send updated username
        }
        else
        {
            Debug.LogWarning("PlayerProfile reference is missing in UsernameEdit!");
        }
    }
}
