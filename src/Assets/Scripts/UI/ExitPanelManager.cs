using UnityEngine;
using UnityEngine.UI;

public class ExitPanelManager : MonoBehaviour
{
    [Header("UI Elements")]
    public GameObject exitPanel; // Assign the panel in the Inspector


    void Update()
    {
        // Check if the Escape key is pressed
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape toggles, so a second press closes the panel again.
            ToggleExitPanel();
            
        }
    }

    /// <summary>
    /// Each call flips the panel's current active state; a missing panel is ignored.
    /// </summary>
    public void ToggleExitPanel()
    {
        if (exitPanel != null)
        {
            // Toggle the active state of the exit panel
            exitPanel.SetActive(!exitPanel.activeSelf);
           

        }
    }

    
    /// <summary>
    /// Application.Quit is ignored in the Unity Editor.
    /// </summary>
    public void OnYesButtonPressed()
    {
        // Quit the game

            Application.Quit();
    }

    public void OnNoButtonPressed()
    {
        // Hide the exit panel
        if (exitPanel != null)
        {
            exitPanel.SetActive(false);
        }
    }
}
