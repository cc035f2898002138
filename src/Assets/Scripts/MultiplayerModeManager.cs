/*
 * Lets the player pick a multiplayer mode with three buttons, stores the choice in PlayerPrefs and
 * hands off to the lobby manager when Next is pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class MultiplayerModeManager : MonoBehaviour
{
    public GameObject modePanel;

    public Button classicButton;
    public Button teamButton;
    public Button deathmatchButton;
    public Button nextButton;

    private MultiplayerMode selectedMode;

    void Start()
    {
        classicButton.onClick.AddListener(() => SetMode(MultiplayerMode.Classic));
        teamButton.onClick.AddListener(() => SetMode(MultiplayerMode.Team));
        deathmatchButton.onClick.AddListener(() => SetMode(MultiplayerMode.Deathmatch));

        nextButton.onClick.AddListener(OnNextClicked);
    }

    void SetMode(MultiplayerMode mode)
    {
        selectedMode = mode;
        // Stored as the enum's int value under "SelectedMode", so reordering the enum changes what
        // saved values mean.
        PlayerPrefs.SetInt("SelectedMode", (int)selectedMode); // store mode

        // Optional: Visual feedback
        Debug.Log("Selected Mode: " + mode.ToString());
    }

    void OnNextClicked()
    {
        // If no mode button was pressed, nothing has been written to PlayerPrefs before the lobby
        // call.
        LobbyManager.Instance.JoinOrCreateLobby();
    }
}
