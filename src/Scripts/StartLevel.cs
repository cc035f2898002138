using UnityEngine;
using UnityEngine.SceneManagement;

public class StartLevel : MonoBehaviour
{
    void Start()
    {
        // Marks the tutorial done whenever a level starts.
        PlayerPrefs.SetInt("TutorialCompleted", 1);
        PlayerPrefs.SetInt("TutorialPlayed", 1);

        // Check if the player has enough fuel
        if (GameDataManager.instance.DataHolder.data.fuel_left <= 0)
        {
            Debug.Log("Fuel is depleted. Redirecting to Home screen.");
            New_CanvasManager.instance.LoadFuel = true;
            SceneManager.LoadScene("Home"); // Redirect to the Home scene
            return;
        }

        // Spend one unit of fuel
        GameDataManager.instance.DataHolder.data.fuel_left--;
        Debug.Log($"Fuel Remaining: {GameDataManager.instance.DataHolder.data.fuel_left}");

        // Ensure LevelManager is not null
        if (New_LevelManager.Instance != null)
        {
            // Retrieve and verify the game mode
            GameModeType selectedGameMode = GetSelectedGameMode();
            Debug.Log($"Selected Game Mode: {selectedGameMode}");

            // Assign the game mode and load the level
            New_LevelManager.Instance.CurrentGameMode = selectedGameMode;
            New_LevelManager.Instance.LoadLevel();
        }
        else
        {
            Debug.LogError("New_LevelManager.Instance is null at: " + gameObject.name);
        }
    }

    private GameModeType GetSelectedGameMode()
    {
        // Retrieve the game mode from PlayerPrefs
        int savedGameMode = PlayerPrefs.GetInt("SelectedGameMode", 0);
        Debug.Log($"Game Mode Retrieved from PlayerPrefs: {(GameModeType)savedGameMode}");

        return (GameModeType)savedGameMode;
    }
}
