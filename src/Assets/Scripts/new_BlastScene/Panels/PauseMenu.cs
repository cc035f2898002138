/*
 * Pause menu controller. Start hooks up the resume, menu and replay buttons and instantiates the
 * dashboard and pause canvas prefabs from Resources/UI. Pause and Home come from New_LevelManager
 * events, which are subscribed only while this component is enabled. Pausing sets Time.timeScale
 * to 0 and shows the pause canvas; resume, home and replay set it back to 1. Each enable also
 * refreshes the three objective ticks and texts from the level manager's current level data.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour
{
    [SerializeField]
    private Button resumeBtn;
    [SerializeField]
    private Button menuBtn;
    [SerializeField]
    private Button replayBtn;
    [SerializeField]
    private GameObject pausePanelCanvas;
    [SerializeField]
    private GameObject topDashboard;
    [SerializeField]
    private GameObject wipeEffect;
    [SerializeField]
    private bool sound = true;

    /// <summary>
    /// Replaced from New_LevelManager on every enable, so the inspector value matters only before
    /// the first OnEnable.
    /// </summary>
    [SerializeField]
    private LevelDisplay CurrentLevelData;

    [SerializeField]
    private GameObject Tick1;

    [SerializeField]
    private GameObject Tick2;
    [SerializeField]
    private GameObject Tick3;
    [SerializeField]
    private TextMeshProUGUI Txt_Obj1;
    [SerializeField]
    private TextMeshProUGUI Txt_Obj2;
    [SerializeField]
    private TextMeshProUGUI Txt_Obj3;


    GameManager gameManager;
    PlayerCar playerCar;
    public Image img_SoundOn;

    bool isAudioMute;

    private void Start()
    {
        if (resumeBtn != null)
            resumeBtn.onClick.AddListener(ResumeGame);
        if (menuBtn != null)
            menuBtn.onClick.AddListener(LoadMainMenuScene);
        if (replayBtn != null)
            replayBtn.onClick.AddListener(ReplayGame);

        // The serialized references are replaced with new instances of prefabs loaded by name
        // through LoadPanel.
        topDashboard = Instantiate(LoadPanel("TopDashBoard 1"));
        pausePanelCanvas = Instantiate(LoadPanel("PauseCanvas"));
    }

    private void OnEnable()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.Home += Home;
            New_LevelManager.Instance.Pause += PauseGame;
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);

        }
        UpdateUi();
    }

    void UpdateUi()
    {
        // Reads objectives 0, 1 and 2 by index, so the level data needs at least three entries.
        // Ticks are only switched on here.
        CurrentLevelData = New_LevelManager.Instance.CurrentLevelData;

        if (CurrentLevelData.objective[0].completed == true)
        {
            Tick1.SetActive(true);
        }
        if (CurrentLevelData.objective[1].completed == true)
        {

            Tick2.SetActive(true);
        }
        if (CurrentLevelData.objective[2].completed == true)
        {
            Tick3.SetActive(true);
        }

        Txt_Obj1.text = CurrentLevelData.objective[0].objectiveString;
        Txt_Obj2.text = CurrentLevelData.objective[1].objectiveString;
        Txt_Obj3.text = CurrentLevelData.objective[2].objectiveString;

    }

    /// <summary>
    /// Mirrors OnEnable, so a disabled menu receives no further Home or Pause calls from the level
    /// manager.
    /// </summary>
    private void OnDisable()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.Home -= Home;
            New_LevelManager.Instance.Pause -= PauseGame;
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }
    }

    GameObject LoadPanel(string panelName)
    {
        // Names resolve inside a Resources folder, so "PauseCanvas" loads
        // Resources/UI/PauseCanvas. A failed load is logged, and null is returned.
        GameObject prefab = Resources.Load<GameObject>("UI/" + panelName);
        if (prefab == null)
        {
            Debug.LogError("Failed to load panel: " + panelName);
        }
        return prefab;
    }

    private void OnDestroy()
    {
        if (resumeBtn != null)
            resumeBtn.onClick.RemoveListener(ResumeGame);
        if (menuBtn != null)
            menuBtn.onClick.RemoveListener(LoadMainMenuScene);
        if (replayBtn != null)
            replayBtn.onClick.RemoveListener(ReplayGame);
    }
    /// <summary>
    /// Toggles global volume between 0 and 1. Any level above 0, such as 0.5, counts as on and gets
    /// muted. After each call, sound and isAudioMute hold opposite values.
    /// </summary>
    public void SoundManagement()
    {
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0;
            sound = false;
            isAudioMute = true;
        }
        else
        {
            AudioListener.volume = 1;
            sound = true;
            isAudioMute = false;
        }
    }
    private void PauseGame()
    {
        // A time scale of 0 halts scaled time, so physics and WaitForSeconds-based coroutines stay
        // paused until it is restored.
        Time.timeScale = 0;
        pausePanelCanvas.SetActive(true);
    }

    private void ResumeGame()
    {
        Time.timeScale = 1;
       
        // Re-enables the AudioListener on the first Camera found.
        FindObjectOfType<Camera>().GetComponent<AudioListener>().enabled = true;

        gameManager = FindObjectOfType<GameManager>();
        playerCar = FindObjectOfType<PlayerCar>();

        if (isAudioMute || sound)
        {
            PlayAudioSources();
        }

        pausePanelCanvas.SetActive(false);

        if (topDashboard != null)
        {
            topDashboard.SetActive(true);
        }
    }

    private void PlayAudioSources()
    {
        // Play restarts each clip from its start on the GameManager's and player car's
        // AudioSources, found in ResumeGame just before this call.
        gameManager.GetComponent<AudioSource>().Play();
        playerCar.GetComponent<AudioSource>().Play();
    }

    /// <summary>
    /// The menu button only raises the level manager's home event. The scene change happens in
    /// Home, once that event reaches this menu's subscription.
    /// </summary>
    private void LoadMainMenuScene()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.Event_Home();
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }
    }

    private void Home()
    {
        if (pausePanelCanvas != null)
        {
            pausePanelCanvas.SetActive(false);
        }

        Time.timeScale = 1;
        // The time scale is restored before loading, so the Home scene does not begin frozen.
        SceneManager.LoadSceneAsync("Home");
    }


    private void ReplayGame()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.Event_Restart();
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }

        // The time scale returns to 1 after the restart event is raised, including when no level
        // manager exists.
        Time.timeScale = 1;
    }

    public void FuelDeduct()
    {
        // Fuel deduction is delegated entirely to GameDataManager's shared instance.
        GameDataManager.instance.DeductFuel();
    }
}
