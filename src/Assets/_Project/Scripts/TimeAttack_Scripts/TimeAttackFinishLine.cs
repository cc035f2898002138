using UnityEngine;
using System.Collections;

/// <summary>
/// Ends a time-attack run the first time the player crosses. It stops camera follow, hides the
/// dashboard and the car, then shows the race-over panel.
/// </summary>
public class TimeAttackFinishLine : MonoBehaviour
{
    [SerializeField] private GameObject raceOverPanelPrefab; // Prefab for the race over panel
    [SerializeField] private GameObject topDashboard; // Dashboard to hide
    private GameObject raceOverPanelInstance; // Instantiated race over panel
    private AudioSource finishLineAudio;
    private Camera mainCamera;
    [SerializeField]
    private GameObject playerCar;
    private Countdown countdown; // Reference to the Countdown script

    private bool hasRaceEnded = false; // Prevent multiple triggers

    private void Start()
    {
        // Get the AudioSource component
        finishLineAudio = GetComponent<AudioSource>();

        // Get the main camera
        mainCamera = Camera.main;
        StartCoroutine(FindPlayerCar());
        // Find the Countdown script on the GameManager GameObject
        GameObject gameManager = GameObject.FindGameObjectWithTag("GameManager");
        if (gameManager != null)
        {
            countdown = gameManager.GetComponent<Countdown>();
            
        }
        else
        {
            Debug.LogError("GameManager with Countdown script not found.");
        }
    }

  IEnumerator FindPlayerCar()
    {
        // A crossing within this first second finds playerCar still unassigned unless it was set
        // in the Inspector, and then the car's audio and speed shutdown is skipped.
        yield return new WaitForSeconds(1f);
        playerCar = GameObject.FindGameObjectWithTag("Player");
        if (playerCar == null)
        {
            Debug.LogError("Player car not found. Ensure the Player tag is assigned.");
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hasRaceEnded) return;
        if(topDashboard == null)
        {
            // Runs for any collider, before the Player tag check. When no dashboard is assigned, a
            // Hud must exist in the scene.
            topDashboard = FindObjectOfType<Hud>().gameObject;
        }
        if (collision.CompareTag("Player"))
        {
            // Set before the rest of the shutdown, so any later trigger event returns at the top.
            hasRaceEnded = true; // Mark race as ended

            // Play the finish line sound
            if (finishLineAudio != null)
            {
                finishLineAudio.Play();
            }

            // Disable camera follow script
            if (mainCamera != null)
            {
                CameraFollow cameraFollow = mainCamera.GetComponent<CameraFollow>();
                if (cameraFollow != null)
                {
                    cameraFollow.enabled = false; // Disable camera follow
                }
                else
                {
                    Debug.LogWarning("CameraFollow script not found on main camera.");
                }
            }

            // Hide the dashboard
            topDashboard.SetActive(false);

            // Disable the AudioSource component on the player car
            if (playerCar != null)
            {
                var carAudio = playerCar.GetComponent<AudioSource>();
                if (carAudio != null)
                {
                    carAudio.enabled = false; // Disable the AudioSource
                }

                // Reset car speed and hide the car
                var playerCarComponent = playerCar.GetComponent<PlayerCar>();
                if (playerCarComponent != null)
                {
                    playerCarComponent.CurrentCarSpeed = 0f;
                    playerCarComponent.gameObject.SetActive(false);
                }
            }

            // Show the race over panel without animations
            ShowRaceOverPanel();
        }
    }

    private void ShowRaceOverPanel()
    {
        if (raceOverPanelPrefab != null)
        {
            // Instantiate the panel if not already instantiated
            if (raceOverPanelInstance == null)
            {
                // Created only once and kept, so a repeat call reactivates the same panel instead
                // of creating a second one.
                raceOverPanelInstance = Instantiate(raceOverPanelPrefab);
            }

            // Set the panel active without animations
            raceOverPanelInstance.SetActive(true);

            // Access the RaceOverCanvasScript to manage stats and triggers
            var raceOverCanvasScript = raceOverPanelInstance.GetComponent<TimeAttackRaceOverCanvasScript>();
            if (raceOverCanvasScript != null && countdown != null)
            {
                raceOverCanvasScript.Win(); // Trigger the win state
                // Win's coroutine pauses right after enabling the win canvas. This time is
                // therefore stored before the stats panel is enabled and before GetLevelEndStats
                // runs.
                raceOverCanvasScript.SetPlayerTime(countdown.EndTime(false)); // Pass the final time
            }
            else
            {
                Debug.LogWarning("TimeAttackRaceOverCanvasScript or Countdown is missing.");
            }
        }
        else
        {
            Debug.LogError("Race Over Panel Prefab is not assigned.");
        }
    }
}
