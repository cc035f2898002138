/*
 * Shows the player's picture, name, level, XP bar and currencies, all read from GameDataManager's
 * DataHolder. ProfileCanvasUpdate runs on every OnRefreshUi event once OnEnable has subscribed it.
 * Start requests a refresh and, when the PlayerPrefs key "Loaded" equals 1, also fills the
 * picture, XP bar, name and level directly. The settings panel is looked up at runtime when
 * needed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class ProfileCanvas : MonoBehaviour
{
    [SerializeField] private SettingCanvas SettingsCanvas;
    private GameDataManager gameDataManager;
    public Image ProfileImage;
    public TMP_Text usernameText;
    public Image XPBar;
    [SerializeField] private GameObject redDot;

    [SerializeField] private TextMeshProUGUI txt_Coin;
    [SerializeField] private TextMeshProUGUI txt_Gem;
    [SerializeField] private TextMeshProUGUI txt_Fuel;
    [SerializeField] private TextMeshProUGUI txt_playerlevel;
    [SerializeField] private TextMeshProUGUI txt_numberXP;

    /// <summary>
    /// GameDataManager.instance must exist here, since it is used right after the null check
    /// without another test.
    /// </summary>
    private void Start()
    {


        if (gameDataManager == null)
        {
            gameDataManager = GameDataManager.instance;
        }

        gameDataManager.RefreshUI();

             // Replaces any Inspector reference with the first SettingCanvas found. That canvas
             // calls DontDestroyOnLoad, so it can come from an earlier scene.
             SettingsCanvas = FindAnyObjectByType<SettingCanvas>();

            if (PlayerPrefs.GetInt("Loaded") == 1)
        {
            SetPlayerProfile(gameDataManager.GetPlayerProfileImage());
            if (gameDataManager != null)
            {
                PlayerData_XP xp = gameDataManager.DataHolder.data.player_profile.xp;
                // Fraction of the way from the previous XP reward to the next one. For example,
                // current 150, previous 100 and next 300 give 50 / 200 = 0.25.
                XPBar.fillAmount = (xp.current_xp - xp.previous_xp_reward) / (xp.next_xp_reward - xp.previous_xp_reward);
                usernameText.text = gameDataManager.DataHolder.data.username;
                txt_playerlevel.text = "LVL " + gameDataManager.DataHolder.data.player_profile.player_level.ToString();


            }
     
        }
   
    }
    private void Update()
    {
        // Pressing W asks GameDataManager for a UI refresh, which calls ProfileCanvasUpdate
        // through the event.
        if (Input.GetKeyDown(KeyCode.W))
        {
            GameDataManager.instance.RefreshUI();
        }
    }
    public void SetPlayerProfile(Sprite sprite)
    {
        ProfileImage.sprite = sprite;
    }

    /// <summary>
    /// Uses the gameDataManager reference cached in Start or ProfileCanvasUpdate, so it must run
    /// after one of them.
    /// </summary>
    public void UpdateUserName()
    {
        PlayerData_XP xp = gameDataManager.DataHolder.data.player_profile.xp;
        XPBar.fillAmount = (xp.current_xp - xp.previous_xp_reward) / (xp.next_xp_reward - xp.previous_xp_reward);
        usernameText.text = gameDataManager.DataHolder.data.username;
    }
    

    /// <summary>
    /// Opens the settings panel. If the cached reference is empty, it searches the scene once more
    /// and caches the result, and it logs a warning when nothing is found.
    /// </summary>
    public void Enable_SettingsCanvas()
    {
        if (SettingsCanvas != null)
        {
            SettingsCanvas.Enable_SettingCanvas();
        }
        else
        {

            SettingsCanvas = FindAnyObjectByType<SettingCanvas>();

            if (SettingsCanvas != null)
            {
                SettingsCanvas.Enable_SettingCanvas();
            }
            else
            {
                Debug.LogWarning("Settings Canvas is not available");
                return;
            }
          
        }
    }
    private void OnEnable()
    {
        GameDataManager.instance.OnRefreshUi += ProfileCanvasUpdate;
    }

    private void OnDisable()
    {
        GameDataManager.instance.OnRefreshUi -= ProfileCanvasUpdate;

    }
    /// <summary>
    /// redDot is optional; when it is not assigned, the call does nothing.
    /// </summary>
    public void ShowRedDot(bool show)
    {
        if (redDot != null)
        {
            redDot.SetActive(show);
        }
    }

    /// <summary>
    /// Reads the manager again on every call, then fills every profile field. The XP values are
    /// copied into floats so the bar fraction divides as floats; the text shows current XP out of
    /// the next reward, for example "150/300".
    /// </summary>
    void ProfileCanvasUpdate()
    {
        gameDataManager = GameDataManager.instance;
        SetPlayerProfile(gameDataManager.GetPlayerProfileImage());
        float XP = gameDataManager.DataHolder.data.player_profile.xp.current_xp;
        float nextXPReward = gameDataManager.DataHolder.data.player_profile.xp.next_xp_reward;
        float PreviousXP = gameDataManager.DataHolder.data.player_profile.xp.previous_xp_reward;
        txt_numberXP.text = XP.ToString() + "/" + nextXPReward.ToString();
        XPBar.fillAmount = (XP - PreviousXP)/ (nextXPReward - PreviousXP);
        usernameText.text = gameDataManager.DataHolder.data.username;

        txt_Coin.text = gameDataManager.DataHolder.data.currency.coins.ToString();
        txt_Gem.text = gameDataManager.DataHolder.data.currency.gems.ToString();
        txt_Fuel.text = gameDataManager.DataHolder.data.fuel_left.ToString();
        txt_playerlevel.text = "Lvl " + gameDataManager.DataHolder.data.player_profile.player_level.ToString();

    }

}
