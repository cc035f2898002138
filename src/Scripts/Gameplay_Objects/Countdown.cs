/*
 * Runs the pre-race countdown and then the race clock. Start hides the dashboard, gameplay UI and
 * loading screen. An outside call to BeginCountdown shows the dashboard and starts a coroutine
 * that plays the countdown clip, switches to background music and finally sets
 * isCountDownComplete. From then on Update adds frame time to passedTime and writes it as minutes
 * and seconds, and EndTime and GetCurrentTime both return that same value.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Countdown : MonoBehaviour
{
    [Header("UI")]
    [SerializeField] private GameObject countDownImage;
    [SerializeField] private TextMeshProUGUI _countDownText;
    [SerializeField] private GameObject gameplayUI;
    [SerializeField]
    private GameObject TopDashboard;
    [SerializeField]
    private TMP_Text timerText;

    [Header("Audio Clips")]
    [SerializeField]
    private AudioClip countDownClip;
    [SerializeField]
    private AudioClip backgroundAudio;
    [SerializeField]
    private AudioManager audioManagerScript;

    [Header("Gameplay Objects")]
    [SerializeField] private PlayerCar playerCar;

    [Header("Other Variables")]
    [SerializeField] private FreeParallax freeParallax;
    [SerializeField] private GameObject playerMovement;
    [SerializeField] private float passedTime;
    AudioSource audioSource;

    bool isTimerRunning;
    public bool isCountDownComplete;
    public bool PlayerSound;
    // Start is called before the first frame update
    void Start()
    {
        // A serialized reference is kept; only an empty slot triggers the scene search.
        if (playerCar == null)
        {
            // Fall back to searching the scene when the player car is not linked
            playerCar = FindAnyObjectByType<PlayerCar>();
        }
        
        audioManagerScript = FindObjectOfType<AudioManager>();


        // The tag search can also come back empty, so the dashboard is hidden only if one was
        // found.
        if (TopDashboard == null)
        {
            TopDashboard = GameObject.FindGameObjectWithTag("Dashboard");
        }

        if (TopDashboard != null)
        {
            TopDashboard.SetActive(false);
        }

        
        gameplayUI.SetActive(false);

        GameObject loadingScreen = GameObject.FindGameObjectWithTag("PlaySceneLoadingScreen");
        if (loadingScreen != null)
        {
            loadingScreen.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (isCountDownComplete)
        {
            // Time accumulates only after the countdown finishes, so pre-race seconds never count
            // toward the race time.
            passedTime += Time.deltaTime;
            if (!isTimerRunning)
            {
              
                StartTimer();
              
            }
             


            if (isTimerRunning)
            {
                // Example: passedTime 75.4 gives 1 minute and 15 seconds, shown as 01:15. After
                // EndTime(false) the text freezes while passedTime keeps growing.
                if (isTimerDisplay)
                {
                    int minutes = Mathf.FloorToInt(passedTime / 60);
                    int seconds = Mathf.FloorToInt(passedTime % 60);
                    timerText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
                }
            }

        }
    }

    public void BeginCountdown()
    {
        StartCoroutine(CountdownCoroutine());

        if (TopDashboard != null)
        {
            TopDashboard.SetActive(true);
        }
    }

    IEnumerator CountdownCoroutine()
    {
      // Timeline from BeginCountdown: 4 s idle, then the countdown image and clip, 3 s, tagged
      // audio sources are registered, 1 s, then music and race start, about 8 s in total.
      yield return new WaitForSeconds(4f);
        audioSource = GetComponent<AudioSource>();
        countDownImage.SetActive(true);
        audioSource.clip = countDownClip;
        audioSource.Play();
        yield return new WaitForSeconds(3f);
        audioManagerScript.AudioManagerFinder();
        playerMovement = GameObject.FindGameObjectWithTag("Player");

        //Player Can Move

        yield return new WaitForSeconds(1f);
        // The player is looked up by tag only now, after the delays, and its car audio starts only
        // if one was found.
        if (playerMovement != null)
        {
            playerMovement.GetComponent<PlayerCar>().CarAudio();
        }
        countDownImage.SetActive(false);
        _countDownText.gameObject.SetActive(false);
        audioSource.clip = backgroundAudio;
        audioSource.volume = 0.25f;
        audioSource.Play();

        isCountDownComplete = true;
        gameplayUI.SetActive(true);
        if (freeParallax != null)
        {
            freeParallax.enabled = true;
        }
    }

    private bool isTimerDisplay = true;
    private void StartTimer()
    {
        isTimerRunning = true;
    }

    /// <summary>
    /// Passing false stops the on-screen timer from updating; passing true leaves the current
    /// display setting unchanged rather than turning it back on.
    /// </summary>
    public float EndTime(bool Display)
    {
        if (Display == false)
        {
            isTimerDisplay = Display;
        }
        return passedTime;
    }

    public float GetCurrentTime()
    {
        return passedTime;
    }

    private void OnDestroy()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.isloaded = false;
        }
        else
        {
            Debug.Log("New Level Manager is null");
        }
    }
}
