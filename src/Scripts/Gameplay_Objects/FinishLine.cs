/*
 * Detects cars crossing the finish line and runs the end-of-race sequence. The first player
 * crossing marks the player's ranking entry as finished, freezes the Countdown clock and starts
 * RaceFinished. RaceFinished stops the camera and car, shows a results panel with the player's
 * time and estimated AI times, then picks a win or loss screen from the player's rank. Outside
 * time-attack mode, AI cars that cross mark their own ranking entries and passedFinishline flags.
 * Scene references are gathered in Start and, after a 3-second delay, in FindGameObjects, so the
 * trigger relies on the cars having spawned by then.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    [SerializeField] private List<Carsinrace> carsinrace = new List<Carsinrace>();


    [SerializeField] private GameObject playerCar;
    [SerializeField] private GameObject[] enemyCar;
    [SerializeField] private GameObject raceOverPanel;
    [SerializeField] private GameObject topDashboard;

    [SerializeField] private Hud hud;

    private RankManager rankManager;

    private GameObject damageVfx;

    bool aiTimeCalculated = false;

    bool singletime = true;


    New_LevelManager new_LevelManager;

    private RaceOverCanvasScript raceOverCanvasScript;

    private AudioSource audioSource;
    private GameObject gameManager;
    private int Rank;
    [SerializeField]private bool timeAttackMode;

    private  Countdown  countdown;

    bool playerCrossed;

    Camera mainCamera;

    float playerFinishTime;

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FindGameObjects());
        audioSource = GetComponent<AudioSource>();
        // This holds the prefab asset loaded from Resources/UI; it is replaced by a live instance
        // the first time results are shown.
        raceOverPanel = LoadPanel("RaceOverCanvas");

        mainCamera = FindFirstObjectByType<Camera>();
        gameManager = GameObject.FindGameObjectWithTag("GameManager");
        countdown =  gameManager.GetComponent<Countdown>();
        damageVfx = GameObject.FindGameObjectWithTag("DmgVFX");
    }

    GameObject LoadPanel(string panelName)
    {
        GameObject panel = Resources.Load<GameObject>("UI/" + panelName);
        if (panel == null)
        {
            Debug.LogError("Failed to load panel: " + panelName);
        }
        return panel;
    }
    IEnumerator FindGameObjects()
    {
        // The wait gives spawned player and AI cars time to exist before they are searched by tag;
        // enemyCar and carsinrace keep their serialized values until then.
        yield return new WaitForSeconds(3);
        playerCar = GameObject.FindGameObjectWithTag("Player");
        enemyCar = GameObject.FindGameObjectsWithTag("Enemy");
        hud = FindFirstObjectByType<Hud>();
        carsinrace = hud.GetSortedCarArray().ToList();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
       

        if (topDashboard == null)
        {
            topDashboard= FindFirstObjectByType<Hud>().gameObject;   
        }
        if (collision.CompareTag("Player"))
        {
            // This runs on every player contact, including repeats after the first crossing.
            New_LevelManager.Instance.DataCollector();


            // singletime makes the finish sequence run once; later player contacts return before
            // the AI check.
            if (singletime)
            {
                playerCrossed = true;
                singletime = false;
                audioSource.Play();
                StopTimerOfCar("You");
                // RaceFinished waits 0.2 s before doing anything, so playerFinishTime below is set
                // before the coroutine reads it.
                StartCoroutine(RaceFinished());
                // Disabling the car's collider stops it from entering this trigger again.
                collision.enabled = false;
                playerFinishTime = countdown.EndTime(false);
            }
            else
            {
                return;
            }
        }
        if (!timeAttackMode)
        {
            if (collision.CompareTag("Enemy"))
            {
                // AI cars are matched to ranking entries by their profile name.
                AICar aiCar = collision.GetComponent<AICar>();
                StopTimerOfCar(aiCar.AiProfileName);
                aiCar.passedFinishline = true;
                collision.enabled = false;
            }
        }

    }

    void AiTimeCalculator()
    {
        if (!aiTimeCalculated)
        {
            AICar[] AICars = FindObjectsByType<AICar>(FindObjectsSortMode.None);

            List<AICar> AiCarList = new List<AICar>();

            foreach (var item in AICars)
            {
                if (!item.passedFinishline)
                {
                    //Not Added in List
                    AiCarList.Add(item);
                }
            }

            if (AiCarList.Count > 0)
            {
                foreach (var item in AiCarList)
                {
                    RankManager.instance.AddRanking(item.AiProfileName, Rank, false, 0);
                    Rank++;
                }
                Debug.Log(AiCarList.Count);
            }
            aiTimeCalculated = true;

        }
    }

    bool IsCarUnranked(string name)
    {
        foreach (var item in RankManager.instance.ranking)
        {
            if (item.name == name)
            {
                //Found in List
                return false;
            }
        }     
            return true;
    }

    private void CalculateAndDisplayResults(float playerFinishTime)
    {
        Dictionary<GameObject, float> aiTimes = new Dictionary<GameObject, float>();

        // Calculate total travel times for AI cars
        foreach (GameObject enemy in enemyCar)
        {
            AICar aiCar = enemy.GetComponent<AICar>();
            // Estimate per AI car: straight-line distance to this line divided by maxSpeed, e.g.
            // 120 units at maxSpeed 40 gives 3. It is a remaining time from now, not a full race
            // time.
            float distanceToFinishLine = Vector3.Distance(aiCar.transform.position, transform.position);
            float totalTravelTime = distanceToFinishLine / aiCar.maxSpeed;
            aiTimes[enemy] = totalTravelTime;
        }

       
        // The panel is instantiated only once; raceOverPanel then points at the scene instance,
        // which Win and Loose read from.
        if (raceOverCanvasScript == null)
        {
            raceOverPanel = Instantiate(raceOverPanel);
            raceOverCanvasScript = raceOverPanel.GetComponent<RaceOverCanvasScript>();
        }


        raceOverCanvasScript.SetPlayerTime(playerFinishTime);

        foreach (KeyValuePair<GameObject, float> entry in aiTimes)
        {
            raceOverCanvasScript.SetAITime(entry.Key, entry.Value);
        }

    }

    private IEnumerator RaceFinished()
    {
        // Sequence: after 0.2 s the camera stops following and car audio is muted, after 1 more
        // second the car stops and results appear, and after 3 more seconds the win or loss screen
        // is chosen.
        yield return new WaitForSeconds(0.2f);

        if (RankManager.instance != null)
        {
            RankManager.instance.finishLine = false;
        }
      


        var cameraFollow = mainCamera.GetComponent<CameraFollow>();

        cameraFollow.enabled = false;
        playerCar.GetComponent<AudioSource>().enabled = false;

        yield return new WaitForSeconds(1f);

        damageVfx.SetActive(false);
        playerCar.GetComponent<PlayerCar>().CurrentCarSpeed = 0f;

 
        topDashboard.SetActive(false);


        CalculateAndDisplayResults(playerFinishTime);

        yield return new WaitForSeconds(3f);

        if (RankManager.instance == null)
        {
            Win();
        }
        else
        {
            rankManager = gameManager.GetComponent<RankManager>();


            // Ranks 0 to 2 win and 3 to 4 lose; any other rank shows neither screen.
            switch (rankManager.playerRank)
            {
                case 0:
                    Win();
                    break;
                case 1:
                    Win();
                    break;
                case 2:
                    Win();
                    break;
                case 3:
                    Loose();
                    break;
                case 4:
                    Loose();
                    break;
            }
        }


        topDashboard.SetActive(false);
    }
    private void Win()
    {
        
        RaceOverCanvasScript raceOverCanvasScript = raceOverPanel.GetComponent<RaceOverCanvasScript>();
        // Boss races and time-attack runs always report rank 1.
        if (FindFirstObjectByType<CityBossAI>())
        {
            raceOverCanvasScript.Win(3, 1);
        }
        else if(timeAttackMode)
        {
            raceOverCanvasScript.Win(3, 1);
        }
        else
        {
            // rankManager is set only when RankManager.instance existed in RaceFinished, so the
            // Win call made when it was null ends up here with rank 1.
            if (rankManager != null)
            {
                raceOverCanvasScript.Win(3, rankManager.playerRank);
            }
            else
            {
                Debug.LogWarning("RankManager not found on GameManager.");
                raceOverCanvasScript.Win(3, 1);
            }
        }
    }

    private void Loose()
    {
        raceOverPanel.GetComponent<RaceOverCanvasScript>().Loose(1, gameManager.GetComponent<RankManager>().playerRank);
    }


    private void StopTimerOfCar(string name)
    {

        if (RankManager.instance != null)
        {
            foreach (var item in RankManager.instance.ranking)
            {
                // Every entry with a matching name is flagged; the player's entry is named "You".
                if (item.name == name)
                {
                    item.PassedFinishline  = true;
                }
            }
        }

    }
}
