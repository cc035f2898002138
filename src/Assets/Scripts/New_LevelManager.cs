/*
 * Runs the level flow for a race game that persists across scenes. LoadLevel picks the level data
 * from LevelHolder and spawns the level prefab through Addressables. DataCollector and DataCompare
 * then score the objectives and post the results to the server, which can in turn trigger the
 * level-unlock, chapter-unlock and level-up steps. The Restart and Home events reload scenes and
 * then re-fetch the player's progress, whose unlock and objective state is copied back into the
 * shared LevelHolder entries. Every request carries a bearer token from GameDataManager.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceLocations;
using TMPro;


/// <summary>
/// Shape of the race-save reply that Newtonsoft fills by property name; coin_added, is_level_up and
/// player_level drive the reward text and the level-up popup.
/// </summary>
public class APIResponse
{
    public int status { get; set; }
    public string message { get; set; }
    public int coin_added { get; set; }
    public bool is_level_up { get; set; }
    public int player_level { get; set; }
}


/// <summary>
/// Single persistent manager; levelToLoad is 1-based and, with WorldType, selects both the
/// LevelHolder entry and the Addressable prefab.
/// </summary>
public class New_LevelManager : MonoBehaviour
{
    public float delay;//time to come to an idle state

    public LevelDisplay CurrentLevelData = new LevelDisplay();
    public LoadingChapters[] ChapterData;
    public int levelToLoad = 1;
    public GameModeType CurrentGameMode = GameModeType.Campaign;
    
    public bool isloaded;

    public static New_LevelManager Instance;
    public LevelHolder LevelHolder;
    
    [SerializeField] private LevelEndStatsTimeAttack _levelEndStatsTimeAttack; // the Reference of the level End Stat of GTS/POS

    /// <summary>
    /// Receives the same LevelHolder entry as CurrentLevelData in LoadLevelObjective, so edits
    /// through either field reach that shared entry.
    /// </summary>
    [SerializeField] LevelDisplay Backuplevel = new LevelDisplay();

    public WorldType WorldType;

    public event Action Pause;
    public event Action Restart;
    public event Action Play;
    public event Action Home;

    public string LevelToLoad;

    //Reward
    public string CoinReward;

    public GameObject LevelUpAnimation;
    public TMP_Text levelNumber;


    [Space(20)]
    [Header("Server Level Request")]
    [SerializeField] private LevelServer_Req levelServer_Req;

    /// <summary>
    /// Serializable so JsonUtility can fill status and message from the race-save reply and the
    /// inspector can show the last result.
    /// </summary>
    [Serializable]
    public class PostRaceResponse
    {
        public string status;
        public string message;
    }

    [SerializeField] private PostRaceResponse StatusFromServer;
    
    [SerializeField] private string levelAddress; // The address of the level prefab

    private GameObject instantiatedLevel;

    /// <summary>
    /// A newer instance destroys the older one's GameObject, so the most recently loaded manager
    /// always wins and keeps its own inspector references.
    /// </summary>
    void Awake ()
	{
        if (Instance != null)
        {
            DestroyImmediate(Instance.gameObject);
        }

        Instance = this;

        DontDestroyOnLoad(Instance);

        // Handlers run in subscription order: the scene reload is requested first, then the
        // progress fetch starts as a coroutine on this persistent object, so the fetch survives
        // the reload.
        Restart += SceneRestart;
        Restart += ReqPlayerLevelData;
        
        Home += HomeScene;
        Home += ReqPlayerLevelData;
        
        Application.targetFrameRate = 60;
    }

    /// <summary>
    /// Converts the 1-based levelToLoad to an array index; for example DESERT with level 3 reads
    /// LevelHolder.Desert[2]. Any other WorldType leaves both fields unchanged.
    /// </summary>
    private void LoadLevelObjective()
    {

        switch (WorldType)
        {
            case WorldType.CITYDAY:
                Backuplevel = LevelHolder.City[levelToLoad-1];
                CurrentLevelData = LevelHolder.City[levelToLoad-1];
                break;

            case WorldType.DESERT:
                Backuplevel = LevelHolder.Desert[levelToLoad-1];
                CurrentLevelData = LevelHolder.Desert[levelToLoad-1];
                break;

            case WorldType.SPACE:
                Backuplevel = LevelHolder.Space[levelToLoad-1];
                CurrentLevelData = LevelHolder.Space[levelToLoad-1];
                break;

            case WorldType.TIMEATTACK:
                Backuplevel = LevelHolder.TimeAttack[levelToLoad - 1];
                CurrentLevelData = LevelHolder.TimeAttack[levelToLoad - 1];
                break;
        }
        

    }

    /// <summary>
    /// Campaign goes through LevelPath, whose main effect is filling CurrentLevelData; the returned
    /// path is only logged. Time attack loads by levelAddress instead.
    /// </summary>
    public void LoadLevel()
    {
        Debug.Log($"Game Mode Selected: {CurrentGameMode}");  // Debugging

        if (CurrentGameMode == GameModeType.Campaign)
        {
            Debug.Log("Loading Campaign Level...");
            this.StartCoroutine(this.LoadCampaignLevel(this.LevelPath()));
        }
        else if (CurrentGameMode == GameModeType.TimeAttack)
        {
            Debug.Log("Loading Time Attack Level...");
            this.StartCoroutine(this.LoadTimeAttackLevel());
        }
        else
        {
            Debug.LogError("Unknown Game Mode Selected!");
        }

    }


    /// <summary>
    /// Uses the first ChapterData entry whose chapterName equals WorldType. InstantiateAsync is not
    /// awaited; the coroutine only waits delay seconds afterwards, giving the level time to settle.
    /// </summary>
    IEnumerator LoadCampaignLevel(string levelLocation)
    {
        AssetReferenceGameObject levelPrefab = null;

        Debug.Log($"Campaign Level to Load: {levelLocation}");

        for (int i = 0; i < ChapterData.Length; i++)
        {
            if (WorldType == ChapterData[i].chapterName)
            {
                levelPrefab = ChapterData[i].Chapter.Levels[levelToLoad - 1];
                Debug.Log($"Instantiating Campaign Level Prefab: {levelPrefab}");  // Debugging
                Addressables.InstantiateAsync(levelPrefab);
                break;
            }
        }

        if (levelPrefab == null)
        {
            Debug.LogError("Campaign Level Prefab not found!");
        }

        yield return new WaitForSeconds(delay);
    }
    /// <summary>
    /// Waits for the asset load to finish and clones the result into the scene. On failure no level
    /// appears and only an error is logged.
    /// </summary>
    IEnumerator LoadTimeAttackLevel()
    {
        Debug.Log($"Loading level with address: {levelAddress}");
        var handle = Addressables.LoadAssetAsync<GameObject>(levelAddress);
        yield return handle;

        if (handle.Status == AsyncOperationStatus.Succeeded)
        {
            Debug.Log($"Successfully loaded level: {levelAddress}");
            instantiatedLevel = Instantiate(handle.Result);
        }
        else
        {
            Debug.LogError($"Failed to load level: {levelAddress}");
        }
    }



    /// <summary>
    /// Unlike LoadCampaignLevel, this version does not stop at the first match, so every
    /// ChapterData entry for the world spawns its prefab.
    /// </summary>
    IEnumerator LoadLevel(string levelLocation)
    {
        for (int i = 0; i < ChapterData.Length; i++)
        {
            if (WorldType == ChapterData[i].chapterName)
            {
                Addressables.InstantiateAsync(ChapterData[i].Chapter.Levels[levelToLoad - 1]);
            }

        }
        yield return new WaitForSeconds(delay);
        StopCoroutine("LoadLevel");
    }

    /// <summary>
    /// Example: SPACE with level 4 returns "Level Prefabs/space/Level4". It also loads the
    /// objective data as a side effect.
    /// </summary>
    public string LevelPath()
    {
        LoadLevelObjective();
        return "Level Prefabs/"+ WorldType.ToString().ToLower() + "/Level" + levelToLoad.ToString();
    }


    //for events
    public void Event_Pause()
    {
        if(Pause!=null)
        Pause();
    }

    /// <summary>
    /// The loading screen is shown before the subscribers run, so it is already up when the scene
    /// reload starts.
    /// </summary>
    public void Event_Restart()
    {
        New_CanvasManager.instance.LoadingScreen();
        if(Restart!=null)
        Restart();
    }

    public void Event_Play()
    {
        if(Play!=null)
        Play();
    }

    public void Event_Home()
    {
        if(Home!=null)
        Home();
    }

    private void SceneRestart()
    {
    SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// When this peer is the Netcode server, the network scene manager loads Home so connected
    /// clients follow; otherwise a plain local load is used.
    /// </summary>
    private void HomeScene()
    {
        if (NetworkManager.Singleton != null && NetworkManager.Singleton.IsServer)
        {
            Debug.LogWarning("Network is running. Use NetworkSceneManager to change scenes properly.");
            NetworkManager.Singleton.SceneManager.LoadScene("Home", LoadSceneMode.Single);
        }
        else
        {
            Debug.Log("Offline mode: Loading Home scene normally.");
            SceneManager.LoadScene("Home"); // Ensure "Home" matches your scene name
        }
    }


    void OnDestroy() {
        Restart -= SceneRestart;
        Home -= HomeScene;
    }
    /// <summary>
    /// Callers get no result back; the fetched progress later lands in LevelHolder through
    /// LevelAddingToMainGameDatabase.
    /// </summary>
    public void ReqPlayerLevelData() {
        StartCoroutine(LevelServerReq());
    }

    // Level Server Request Handling...

    IEnumerator LevelServerReq() {
        // The same object serves as request body and response template; once isDone is set, Output
        // replaces it.
        WebReqHandler<LevelServer_Req, LevelServer_Req> request = new WebReqHandler<LevelServer_Req, LevelServer_Req>();
        request.HasAuth = true;
        string link= GameDataManager.instance.Link.Link_PlayerProgress()+ GameDataManager.instance.DataHolder.data.user_progress_id;
        StartCoroutine(request.GetReq(levelServer_Req, levelServer_Req,link));
        yield return new WaitUntil(() => request.isDone);
        levelServer_Req = request.Output;
        
        // A reply without data or unlocked_levels stops here, so LevelHolder keeps its previous
        // values.
        if (levelServer_Req.data == null || levelServer_Req.data.unlocked_levels == null) {
            Debug.LogError("Server response is missing expected data.");
            yield break;
        }

        LevelAddingToMainGameDatabase();
        StopCoroutine("levelServer_Req");
    }
    public void LevelAddingToMainGameDatabase() {
        if (levelServer_Req == null || levelServer_Req.data == null || levelServer_Req.data.unlocked_levels == null) {
            Debug.LogError("levelServer_Req or its data is null");
            return;
        }

        // The array index, not level_number, decides which LevelHolder slot each server entry
        // updates.
        for (int i = 0; i < levelServer_Req.data.unlocked_levels.Length; i++) {
            LevelSetter(i); 
        }
    }
    /// <summary>
    /// Maps a flat index onto chapters of ten: 0–9 City, 10–19 Desert, 20–29 Space; for example
    /// index 13 updates Desert[3].
    /// </summary>
    private void LevelSetter(int i) {
        LevelDisplay required = null;
        LevelServer_level level = levelServer_Req.data.unlocked_levels[i];
        if (i >= 0 && i < 10) {
            required = LevelHolder.City[i];
        } else if (i >= 10 && i < 20) {
            required = LevelHolder.Desert[i - 10];
        } else if (i >= 20 && i < 30) {
            required = LevelHolder.Space[i - 20];
        }

        required.unlocked = level.unlocked;

        // Pads the display number to two digits: 7 becomes "07", while 12 stays "12".
        if (level.level_number < 10) {
            required.level = "0" + level.level_number.ToString();
        } else {
            required.level = level.level_number.ToString();
        }

        required.Completed = level.completed_level;


        // Copies exactly three objectives, so both the server entry and the local objective array
        // need at least three items.
        for (int k = 0; k < 3; k++) {
            required.objective[k].Objective = level.objectives[k].task_enum.number;
            required.objective[k].objectiveString = level.objectives[k].task_description;
            required.objective[k].ObjectiveDetailCounter = level.objectives[k].task_detail_counter;
            required.objective[k].completed = level.objectives[k].completed;
        }
    }


    public void PostLevelApi()
    {
        StartCoroutine(CO_SendAfterLevel());
    }


    /// <summary>
    /// Objectives already completed in Backuplevel are first carried over, so an earlier clear is
    /// never reported as failed.
    /// </summary>
    IEnumerator CO_SendAfterLevel()
    {
        WWWForm form = new WWWForm();

        int objectiveClearcounter = 0;
        int obj1 = 0;
        int obj2 = 0;
        int obj3 = 0;
        for (int i = 0; i < Backuplevel.objective.Length; i++)
        {
            if (Backuplevel.objective[i].completed)
            {
                CurrentLevelData.objective[i].completed = true;
            }
        }

        //Calculate Total Star Earned

        foreach (var item in CurrentLevelData.objective)
        {
            if (item.completed)
            {
                objectiveClearcounter++;
            }
        }

        if (CurrentLevelData.objective[0].completed)
        {
            obj1 = 1;
        }
        else
        {
            obj1 = 0;
        }

        if (CurrentLevelData.objective[1].completed)
        {
            obj2 = 1;
        }
        else
        {
            obj2 = 0;
        }

        if (CurrentLevelData.objective[2].completed)
        {
            obj3 = 1;
        }
        else
        {
            obj3 = 0;
        }

        form.AddField("playerId", GameDataManager.instance.DataHolder.data._id);
        form.AddField("chapterId", (int)WorldType);
        // isChapterComplete is 1 for level 10 whether or not the level itself was completed.
        if (levelToLoad == 10)
        {
            form.AddField("isChapterComplete", 1);
        }
        else
        {
            form.AddField("isChapterComplete", 0);
        }

        form.AddField("levelId", levelToLoad);

        if (CurrentLevelData.Completed)
        {
            form.AddField("isLevelComplete", 1);
        }
        else
        {
            form.AddField("isLevelComplete", 0);
        }

        form.AddField("totalStars", objectiveClearcounter);
        form.AddField("obj_1", obj1);
        form.AddField("obj_2", obj2);
        form.AddField("obj_3", obj3);
        

        //Authorization

        using (UnityWebRequest req = UnityWebRequest.Post(GameDataManager.instance.Link.Link_RaceSave(), form))
        {
            req.SetRequestHeader("Authorization", $"Bearer {GameDataManager.instance.GetToken()}");
            yield return req.SendWebRequest();

            if (req.result == UnityWebRequest.Result.Success)
            {

                string responseText = req.downloadHandler.text;
                // The same reply text is parsed twice: JsonUtility fills the status and message
                // strings, and Newtonsoft fills the typed reward fields.
                StatusFromServer = JsonUtility.FromJson<PostRaceResponse>(responseText);

                APIResponse response = JsonConvert.DeserializeObject<APIResponse>(responseText);
                CoinReward = response.coin_added.ToString();

                Debug.Log(responseText);
                // The follow-up steps run only on HTTP 200: the next-level unlock, the level-up
                // popup when the server reports a new player level, and the chapter unlock after
                // clearing level 10.
                if (req.result == UnityWebRequest.Result.Success && req.responseCode == 200)
                {

                    StartCoroutine(PostLevelUnlock());
                    Debug.Log("Post Level Unlock Hit");

                    if (response.is_level_up)
                    {
                        ShowLevelUpAnimation();
                        levelNumber.text = response.player_level.ToString();
                        Debug.Log("Level Up Animation Played");
                    }


                    if (levelToLoad == 10 && CurrentLevelData.Completed)
                    {
                        ChapterUnlock();
                        Debug.Log("Chapter Unlocked");
                    }

                }
                Debug.Log("Post Race API hit successfully");

            }

        }
    }

    /// <summary>
    /// Must run before PostTALevelAPI when no stats object was assigned in the inspector, because
    /// the time-attack post reads the finish time from it.
    /// </summary>
    public void GetLevelEndStats()
    {
        _levelEndStatsTimeAttack = FindObjectOfType<LevelEndStatsTimeAttack>();
        
    }
    public void PostTALevelAPI()
    {
        StartCoroutine(CO_SendAfterTALevel());
    }
    /// <summary>
    /// The finish time is sent with two decimals, so 83.456 seconds goes out as "83.46"; the level
    /// number comes from GetTimeAttackLevelData and is placed in the request path.
    /// </summary>
    IEnumerator CO_SendAfterTALevel()
    {
        WWWForm form = new WWWForm();
        string userID = GameDataManager.instance.DataHolder.data._id;
        float levelTime = _levelEndStatsTimeAttack.playerFinishTime;

        form.AddField("user_id", userID);
        form.AddField("level_time", levelTime.ToString("F2")); //sends the playertime

        Debug.Log($"Sending data to server:\nuser_id: {userID}\nlevel_time: {levelTime}");

        string postUrl = $"https://game-api.example/api/private/v0/post-race-time-attack-level-save/{GetTimeAttackLevelData.levelNumber}";

        using (UnityWebRequest req = UnityWebRequest.Post(postUrl, form))
        {
            //Authorization
            req.SetRequestHeader("Authorization", $"Bearer {GameDataManager.instance.GetToken()}");
            yield return req.SendWebRequest();

            // A transport or HTTP failure is only logged. Nothing is retried and no game state
            // changes.
            if (req.result == UnityWebRequest.Result.Success)
            {
                int statusCode = (int)req.responseCode;
                if (statusCode == 200)
                {
                    Debug.Log("Time Attack Post API Hit Successfully");
                    Debug.Log("Response from server: " + req.downloadHandler.text);
                }
                else
                {
                    Debug.LogError($"Failed to post time attack level data. Response code: {statusCode}");
                }
            }
            else
            {
                Debug.LogError($"Error in API call: {req.error}");
                Debug.Log("Response from server: " + req.downloadHandler.text);

            }
        }
    }
    /// <summary>
    /// isLevelComplete is added only when the first objective is completed; otherwise the field is
    /// left out of the form entirely.
    /// </summary>
    IEnumerator PostLevelUnlock()
    {
        WWWForm form = new WWWForm();

        form.AddField("playerId", GameDataManager.instance.DataHolder.data._id);
        form.AddField("chapterId", (int)WorldType);
        form.AddField("levelId", levelToLoad);

        if (CurrentLevelData.objective[0].completed)
        {
            form.AddField("isLevelComplete", 1);
        }

        if (levelToLoad == 10)
        {
            form.AddField("isChapterComplete", 1);
        }
        else
        {
            form.AddField("isChapterComplete", 0);
        }

       
        using (UnityWebRequest www = UnityWebRequest.Post(GameDataManager.instance.Link.Link_UnlockNextLevel(), form))
        {
            //Authorization
            www.SetRequestHeader("Authorization", $"Bearer {GameDataManager.instance.GetToken()}");
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Data Saved Successfully");
            }
        }

    }

    void ChapterUnlock()
    {
        StartCoroutine(CO_ChapterUnlock());
    }

    /// <summary>
    /// Asks the server to open the chapter after the current one by sending WorldType's numeric
    /// value plus one; for example, a value of 1 sends 2.
    /// </summary>
    IEnumerator CO_ChapterUnlock()
    {
        WWWForm form = new WWWForm();

        form.AddField("chapter_number", (int)WorldType + 1);
        form.AddField("user_id", GameDataManager.instance.DataHolder.data._id);

        using (UnityWebRequest www = UnityWebRequest.Post(GameDataManager.instance.Link.Link_UnlockChapter(),form))
        {
            //Authorization
            www.SetRequestHeader("Authorization", $"Bearer {GameDataManager.instance.GetToken()}");
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Next Chapter Unlocked Successfully");
            }
        }
    }

    /// <summary>
    /// Entry point after a race: it reads power-ups, elapsed time and finishing position from the
    /// scene, then DataCompare scores the objectives and PostLevelApi sends the result.
    /// </summary>
    public void DataCollector()
    {
        PlayerCar player = FindObjectOfType<PlayerCar>();

        Countdown timer = FindObjectOfType<Countdown>();

        Hud hud = FindObjectOfType<Hud>();


        CurrentLevelData.PlayerDetails.PowerUpsUsed = player.powerupCounter;
        CurrentLevelData.PlayerDetails.Time = timer.GetCurrentTime();
        CurrentLevelData.PlayerDetails.Position = hud.GetPlayerPos();


        DataCompare();

    }

    /// <summary>
    /// Only objectives that are still open are scored, so an objective completed earlier stays
    /// completed.
    /// </summary>
    private void DataCompare()
    {
        foreach (var obj in CurrentLevelData.objective)
        {
            if (!obj.completed)
            {
                switch (obj.Objective)
                {
                    case EnumObjective.POWERUP_USED:
                        {
                            // Power-up goal: using at least the target count clears it, so a
                            // target of 3 is met by 3 or more uses.
                            if (obj.ObjectiveDetailCounter <= CurrentLevelData.PlayerDetails.PowerUpsUsed) 
                                obj.completed = true;
                            else
                                obj.completed = false;
                            break;
                        }

                    case EnumObjective.TIME:
                        {
                            // Time goal: the finish time must be strictly below the target, so a
                            // target of 90 is met by 85.2 but not by 90.
                            if (obj.ObjectiveDetailCounter > CurrentLevelData.PlayerDetails.Time)
                                obj.completed = true;
                            else
                            {
                                obj.completed = false;
                            }
                            break;
                        }

                    case EnumObjective.POSITION:
                        {
                            // Position goal: the position must be strictly better than the target,
                            // so a target of 4 is met by 1st to 3rd. This is the only branch that
                            // marks the whole level as Completed.
                            if (obj.ObjectiveDetailCounter > CurrentLevelData.PlayerDetails.Position)
                                obj.completed = CurrentLevelData.Completed = true;
                            else
                            {
                                obj.completed = false;
                            }
                            break;
                        }

                }
            }
        }
        // The post runs even when no objective changed, so every finished race is reported.
        PostLevelApi();
    }

    /// <summary>
    /// Past level 9 the counter wraps to 1 and moves to the next world: for example, level 10 of
    /// DESERT becomes level 1 of SPACE. SPACE wraps to CITYDAY, and TIMEATTACK stays put.
    /// </summary>
    public void LoadNextLevel()
    {
        if (levelToLoad > 9)
        {
            levelToLoad = 1;
            switch (WorldType)
            {
                case WorldType.CITYDAY:
                    WorldType = WorldType.DESERT;
                    break;
                case WorldType.DESERT:
                    WorldType = WorldType.SPACE;
                    break;
                case WorldType.SPACE:
                    WorldType = WorldType.CITYDAY;
                    break;
                case WorldType.TIMEATTACK:
                    WorldType = WorldType.TIMEATTACK;
                    break;

            }

        }
        else
        {
            levelToLoad++;
        }

        // Reloading the active scene restarts it with the updated levelToLoad and WorldType,
        // because this object persists across the load.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Only switches the popup on; the player level text is set by the caller right after.
    /// </summary>
    private void ShowLevelUpAnimation()
    {
        LevelUpAnimation.SetActive(true);
    }
}
