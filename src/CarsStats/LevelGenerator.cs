/*
 * Builds a level in edit mode. GenerateLevelPrefab resets the counters, copies three bot profiles
 * onto the scene's AI spawners, replaces the root object that holds generated content, runs each
 * generation step whose toggle is set, and then refreshes the sibling LevelGeneratorDisplay.
 * Static obstacles are built in two passes that share staticLists, PositionX and
 * allStaticObstaclesPlaced. The first pass creates lane groups at x = 0 under empty holder
 * objects. The second pass draws groups at random and spreads them forward along x by random gaps
 * until no group is left unplaced. DeleteStaticObstacles and DeleteGeneratedObjects tear this
 * state down again, and New_SaveData and New_LoadData move the SceneDatas array to and from a JSON
 * file through JsonHelper.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LevelGeneratorDisplay))]
public class LevelGenerator : MonoBehaviour
{
    #region Physical Attributes

    [Header("Car Stats Manager")]
    [SerializeField] private CarType carType;
    [SerializeField] private CarName carName;
    [SerializeField] private CarLevel CarLevel;
    [HideInInspector] public CarStats carstat;

    [ReadOnly]
    [SerializeField] private GameObject Car;
    public float MaxHealth;
    public float MaxSpeed;
    public float AccelerationRate;
    public float AccelerationTime;
    public float DecelerationTime;
    public float Handeling;

    #endregion

    #region Ai Controller

    [Header("AI Car")]
    private float PowerUseProbability;
    [SerializeField] private float ObstacleDodgeProbability;

    [SerializeField] private float RocketUseProbabilty;
    [SerializeField] private float ShieldUseProbabilty;
    [SerializeField] private float GreaseUseProbabilty;
    [SerializeField] private float NitroUseProbabilty;
    [SerializeField] private float BoomUseProbabilty;

    #endregion

    #region Bot Profile

    [Header("Bot Profile")]
    [SerializeField] private AiProfile Bot1;
    [SerializeField] private AiProfile Bot2;
    [SerializeField] private AiProfile Bot3;

    #endregion

    #region Track Generation

    [Header("Track Generation")] // ---------------------------------------------//   Track Generation

    public ChapterLevel selectedChapter;

    float trackSegmentWidth = 26.7f;

    /// <summary>
    /// AddGeneratedObject fills this list and DeleteGeneratedObjects empties it, but the objects
    /// themselves are destroyed by tag lookup, not through this list.
    /// </summary>
    private List<GameObject> generatedObjects = new List<GameObject>();

    /// <summary>
    /// Cached scene Lane, looked up lazily on first use. Lane indices are drawn from 0 to 3, so
    /// laneposition needs at least four entries.
    /// </summary>
    private Lane lane;
    private int trackLength;
    [Range(1, 30)]
    [SerializeField] private float carSpeed;

    [Range(0, 240)]
    [SerializeField] private int raceDuration;
    private readonly string straightTrackPrefab1Path = "Track Prefabs/Desert/Desert Road";
    private readonly string straightTrackPrefab2Path = "Track Prefabs/Desert/Desert Road 2";
    private readonly string startLinePrefabPath = "Track Prefabs/Desert/Desert Road Start";
    private readonly string finishLinePrefabPath = "Track Prefabs/Desert/Desert Road Last";

    private readonly string cityRoadTrackPrefab = "Track Prefabs/DayCity/CityTrack";
    private readonly string cityStartPrefab = "Track Prefabs/DayCity/Start Road";
    private readonly string cityFinishPrefab = "Track Prefabs/DayCity/LastTrack";

    private readonly string spaceStartRoad = "Track Prefabs/Space/Space Road Start";
    private readonly string spaceRoad = "Track Prefabs/Space/Space Road";
    private readonly string spaceLastRoad = "Track Prefabs/Space/Space Road Last";

    private readonly string jungletrack1Path = "Track Prefabs/Jungle/Jungle Road 1";
    private readonly string jungletrack2Path = "Track Prefabs/Jungle/Jungle Road 2";
    private readonly string junglestartPath = "Track Prefabs/Jungle/Jungle Road Start";
    private readonly string junglefinishPath = "Track Prefabs/Jungle/Jungle Road Last";

    private float distanceBetweenStartAndFinish;
    private float trackOffset = 0f;
    private float totalWidth;
    /// <summary>
    /// Root for this run's content, tagged "GeneratedLevel". Static obstacle holders and the placed
    /// obstacles are parented under it, so destroying it removes them too.
    /// </summary>
    private GameObject generatedObjectsParent;
    /// <summary>
    /// Read from the scene's FinishLine on each static pass. A group whose x would reach this point
    /// is discarded. A FinishLine must exist in the scene, or reading its transform throws.
    /// </summary>
    private Vector3 finishLinePosition;

    #endregion

    #region Powerups

    [HideInInspector] public string powerupPrefabPath = "PowerUp/PowerupSet";
    [Header("Powerups")] // -------------------------------------------------//   Power ups generation
    public PowerUpList powerUpList;
    public RangeGenerator PowerupObj;
    private int powerupsGenerated;
    #endregion

    #region Obstacles

    [Header("Obstacles")]

    [SerializeField] private GameObject[] FrontMovingObstacles;
    [SerializeField] private GameObject[] BackMovingObstacles;

    [SerializeField] private RangeGenerator c_FrontMovingObs;
    [SerializeField] private RangeGenerator c_BackMovingObs;

    [SerializeField] private GameObject[] StaticObstacles;
    /// <summary>
    /// Each entry's Lane1 to Lane4 flags match lane indices 0 to 3 in StaticObstacleLaneDecider.
    /// </summary>
    [SerializeField] private StaticObsClass[] StaticObsArray;
    public RangeGenerator StaticObs;

    /// <summary>
    /// Number of obstacle groups to build for each width. A group covers one, two or three adjacent
    /// lanes, and a count of zero skips that width.
    /// </summary>
    [SerializeField] private int OneLaneSpawnCount;
    [SerializeField] private int TwoLaneSpawnCount;
    [SerializeField] private int ThreeLaneSpawnCount;

    #endregion

    #region Health Pickup

    /// <summary>
    /// Running x cursor for static placement. It starts at StaticObs.MinSpawnRange and grows by one
    /// random gap on every fresh draw, whether the group is then kept or rejected.
    /// </summary>
    private float PositionX;
    /// <summary>
    /// Loop flag for GenerateStaticObstacles. It is set once no untaken entry remains and cleared
    /// again by DeleteStaticObstacles.
    /// </summary>
    private bool allStaticObstaclesPlaced;

    [Header("Health Pickup")]
    [SerializeField] private GameObject ambulance;
    [SerializeField] private RangeGenerator ambulanceObjects;

    [SerializeField] private int ambulanceCount;

    private int FrontMovingObsCount;
    private int BackMovingObsCount;

    #endregion

    #region Json Handling

    private string str_SceneData;
    public SceneData[] SceneDatas;
    private int levelCounter;

    #endregion

    #region Buttons
    [Header("Generative")]
    public bool b_Track;
    public bool b_PowerUps;
    public bool b_Obstacle;
    public bool b_StaticObstacle;
    public bool b_MovingObstacle;
    public bool b_SaveBotProfile;
    public bool b_HealthPicups;
    #endregion

    #region AI Management

    [SerializeField] private GameObject[] AiCar;
    public AISpawner[] aiSpawners;

    /// <summary>
    /// One shared instance: every call to GetValuesInReturnablevalues overwrites it and returns the
    /// same object, so all holders of the reference see the latest values.
    /// </summary>
    private ReturnableValues Returnable = new ReturnableValues();

    #endregion
    /// <summary>
    /// One obstacle group. Obj is the empty holder the group's obstacles hang from, and Taken marks
    /// that the group has been placed along the track.
    /// </summary>
    [System.Serializable]
    private class StaticList
    {
        public Transform Obj;
        public bool Taken;
    }
    /// <summary>
    /// GenerateObstaclesOnBulk fills this list and TakeStaticObjFromList consumes it. A placed
    /// entry stays with Taken set and its holder destroyed; a rejected entry is removed.
    /// </summary>
    private List<StaticList> staticLists = new List<StaticList>();
    private readonly string Lane0 = "SOBSLane 0";
    private readonly string Lane1 = "SOBSLane 1";
    private readonly string Lane2 = "SOBSLane 2";
    private readonly string Lane3 = "SOBSLane 3";

    #region Funcions

    private void GenerateTrack()  //-------------------------------------------//   Track Generation
    {
        switch (selectedChapter)
        {

        }
    }
    /// <summary>
    /// How many adjacent lanes one static group spans.
    /// </summary>
    private enum LaneType
    {
        ONE,TWO,THREE
    }
    #region Power Up
    private void GeneratePowerups()
    {
        float current = PowerupObj.MinSpawnRange;
        LoadPrefab(powerupPrefabPath);

        for (int i = 0; i < PowerupObj.MaxSpawnCount; i++)
        {
            if (current <= PowerupObj.MaxSpawnRange)
            {
                Vector2 sPos = new Vector2(current, 0f);
            }
        }
    }



    #endregion

    #region Obstacles

    /// <summary>
    /// Resolves the Lane once, then runs the static and moving sub-steps under their own toggles,
    /// which apply on top of b_Obstacle checked by the caller.
    /// </summary>
    private void GenerateObstacles()
    {
        if (lane == null)
        {
            lane = FindObjectOfType<Lane>();
        }

        if (b_StaticObstacle)
        {
            GenerateStaticObstacles();
        }
        if (b_MovingObstacle)
        {
            GenerateFrontMovingObs();
            GenerateBackMovingObs();
        }
    }

    void GenerateFrontMovingObs()
    {
        float current = c_FrontMovingObs.MinSpawnRange;

        // The loop bound calls RandomSpawnCount again on every test rather than once before the
        // loop.
        for (int i = 0; i < c_FrontMovingObs.RandomSpawnCount(); i++)
        {
            if (current <= c_FrontMovingObs.MaxSpawnRange)
            {
                // Random.Range with int arguments excludes the upper bound, so the lane index is 0
                // to 3.
                int randomLaneIndex = Random.Range(0, 4);
                float obstacleSpawnPosition = lane.laneposition[randomLaneIndex].transform.position.y;

                GameObject ObstacleToSpawn = FrontMovingObstacles[Random.Range(0, FrontMovingObstacles.Length)];

                Vector2 position = new Vector2(current, obstacleSpawnPosition);

                current += c_FrontMovingObs.RandomGap();
            }
        }
    }

    void GenerateBackMovingObs()
    {
        float current = c_BackMovingObs.MinSpawnRange;

        for (int i = 0; i < c_BackMovingObs.RandomSpawnCount(); i++)
        {
            int randomLaneIndex = Random.Range(0, 4);
            float obstacleSpawnPosition = lane.laneposition[randomLaneIndex].transform.position.y;

            if (current <= c_BackMovingObs.MaxSpawnRange)
            {
                GameObject ObstacleToSpawn = BackMovingObstacles[Random.Range(0, BackMovingObstacles.Length)];

                Vector2 position = new Vector2(current, obstacleSpawnPosition);
            }
        }
    }



    /// <summary>
    /// Clears earlier groups first so the list holds only this run's groups, builds the groups of
    /// each width, then keeps drawing until every group is either placed or discarded.
    /// </summary>
    private void GenerateStaticObstacles()
    {
        Debug.Log("Static Obstacles generated");

        DeleteStaticObstacles();
        if (OneLaneSpawnCount > 0)
        GenerateObstaclesOnBulk(LevelGenerator.LaneType.ONE, OneLaneSpawnCount);
        if (TwoLaneSpawnCount > 0)
        GenerateObstaclesOnBulk(LevelGenerator.LaneType.TWO, TwoLaneSpawnCount);
        if (ThreeLaneSpawnCount > 0)
        GenerateObstaclesOnBulk(LevelGenerator.LaneType.THREE, ThreeLaneSpawnCount);

        if (staticLists!=null && staticLists.Count > 0)
        {
            PositionX = StaticObs.MinSpawnRange;
            finishLinePosition = FindObjectOfType<FinishLine>().transform.position;
                            // This loop ends because every fresh draw either marks an entry taken
                            // or removes it, so the number of untaken entries shrinks until it
                            // reaches zero.
                            while (allStaticObstaclesPlaced==false)
            {
                            TakeStaticObjFromList();
            }
        }
    }
    /// <summary>
    /// Draws one random group. If it is untaken, the cursor advances, and the group is either moved
    /// to the cursor or destroyed when the cursor is past the finish line or MaxSpawnRange. The
    /// method then checks whether any untaken entries are left.
    /// </summary>
    private void TakeStaticObjFromList()
    {
        int r = Random.Range(0, staticLists.Count);
        // An entry that is already placed is skipped by recursing for a new draw, repeating until
        // an untaken entry comes up.
        if (staticLists[r].Taken==false)
        {
            // Example: with MinSpawnRange 40, gaps of 25 then 30, the finish at x 100 and
            // MaxSpawnRange 90, the first group lands at 65. The next cursor is 95, which is not
            // below 90, so that group is rejected. Because the cursor never decreases, every later
            // draw is rejected too.
            PositionX += StaticObs.RandomGap();
            if (PositionX < finishLinePosition.x && PositionX < StaticObs.MaxSpawnRange)
            {
                Vector2 position = new Vector2(PositionX, staticLists[r].Obj.position.y);
                // Only x changes and the holder keeps its own y, so its children slide along x and
                // stay on their lanes.
                staticLists[r].Obj.position = position;
                // GetChild(0) is taken each time because every reparent shrinks childCount.
                // SetParent keeps world position by default, so the obstacles stay where the moved
                // holder put them.
                while (staticLists[r].Obj.childCount>0)
                {
                    staticLists[r].Obj.GetChild(0).SetParent(generatedObjectsParent.transform);
                }
                // The emptied holder is destroyed while its entry stays in the list with Taken
                // set. Later draws skip it, and the null check in DeleteStaticObstacles skips the
                // destroyed object.
                DestroyImmediate(staticLists[r].Obj.gameObject);
                staticLists[r].Taken = true;
            }
            else
            {
                // Rejected group: the holder is destroyed together with its obstacles, which are
                // still at x = 0, and the entry is dropped.
                DestroyImmediate(staticLists[r].Obj.gameObject);
                staticLists.RemoveAt(r);
            }
        }
        else
        {
             TakeStaticObjFromList();
        }
        // Counts the untaken entries. With none left, which includes an empty list, the outer loop
        // in GenerateStaticObstacles stops.
        int c = 0;
        foreach (var l in staticLists)
        {
            if (l.Taken==false)
            {
                c++;
            }
        }
        if (c==0)
        {
            allStaticObstaclesPlaced = true;
        }
    }
    /// <summary>
    /// Each iteration builds one group. Obstacles are spawned at x = 0 at lane heights, a new empty
    /// holder is put at one obstacle's position under the level root, and the obstacles are
    /// parented to it so the group later moves as one. A group is recorded only when every slot it
    /// needs is non-null.
    /// </summary>
    private void GenerateObstaclesOnBulk (LaneType laneType, int SpawningObstacleCount)
    {
        // Declared outside the loop, so a slot that no switch case sets keeps its value from the
        // previous iteration.
        Transform firstObstacle = null, secondObstacle =null, thirdObstacle = null;
        for (int i = 0; i < SpawningObstacleCount; i++)
        {
            if (laneType == LaneType.ONE)
            {
                int randomLaneIndex = Random.Range(0, 4);
                switch (randomLaneIndex)
                {
                    case 0: firstObstacle = StaticObjectInstantiating(0); break;
                    case 1: firstObstacle = StaticObjectInstantiating(1); break;
                    case 2: firstObstacle = StaticObjectInstantiating(2); break;
                    case 3: firstObstacle = StaticObjectInstantiating(3); break;
                }
                if (firstObstacle!=null)
                {
                    var p = new GameObject().transform;
                    p.position = firstObstacle.position;
                    p.transform.SetParent(generatedObjectsParent.transform);
                    firstObstacle.transform.SetParent(p);
                    StaticList staticList = new StaticList { Obj = p };
                    staticLists.Add(staticList);
                }
            }
            if (laneType == LaneType.TWO)
            {
                // The six cases cover the adjacent lane pairs 0-1, 1-2 and 2-3, each in both
                // orders. The order decides which obstacle's position the holder copies.
                int randomLaneIndex = Random.Range(0, 6);
                switch (randomLaneIndex)
                {
                    case 0: firstObstacle = StaticObjectInstantiating(0, Lane2); secondObstacle = StaticObjectInstantiating(1, Lane2); break;
                    case 1: firstObstacle = StaticObjectInstantiating(1, Lane2); secondObstacle = StaticObjectInstantiating(0, Lane2); break;
                    case 2: firstObstacle = StaticObjectInstantiating(1, Lane0); secondObstacle = StaticObjectInstantiating(2, Lane3); break;
                    case 3: firstObstacle = StaticObjectInstantiating(2, Lane3); secondObstacle = StaticObjectInstantiating(1, Lane0); break;
                    case 4: firstObstacle = StaticObjectInstantiating(2, Lane1); secondObstacle = StaticObjectInstantiating(3, Lane1); break;
                    case 5: firstObstacle = StaticObjectInstantiating(3, Lane1); secondObstacle = StaticObjectInstantiating(2, Lane1); break;
                }
                if (firstObstacle != null && secondObstacle != null)
                {
                    var p = new GameObject().transform;
                    p.position = secondObstacle.position;
                    p.transform.SetParent(generatedObjectsParent.transform);
                    firstObstacle.transform.SetParent(p);
                    secondObstacle.transform.SetParent(p);
                    StaticList staticList = new StaticList { Obj = p };
                    staticLists.Add(staticList);
                }
            }
            if (laneType == LaneType.THREE)
            {
                // Two cases: lanes 0 to 2 or lanes 1 to 3, so one of the four lanes stays open
                // either way.
                int randomLaneIndex = Random.Range(0, 2);
                switch (randomLaneIndex)
                {
                    case 0: firstObstacle = StaticObjectInstantiating(0, Lane3); secondObstacle = StaticObjectInstantiating(1, Lane3); thirdObstacle = StaticObjectInstantiating(2, Lane3); break;
                    case 1: firstObstacle = StaticObjectInstantiating(1, Lane0); secondObstacle = StaticObjectInstantiating(2, Lane0); thirdObstacle = StaticObjectInstantiating(3, Lane0); break;
                }
                if (firstObstacle != null && secondObstacle != null && thirdObstacle != null)
                {
                    var p = new GameObject().transform;
                    p.position = secondObstacle.position;
                    p.transform.SetParent(generatedObjectsParent.transform);
                    firstObstacle.transform.SetParent(p);
                    secondObstacle.transform.SetParent(p);
                    thirdObstacle.transform.SetParent(p);
                    StaticList staticList = new StaticList { Obj = p };
                    staticLists.Add(staticList);
                }
            }
        }
    }
    Transform StaticObjectInstantiating(int spawn)
    {
        Lane lane = FindObjectOfType<Lane>();
        float obstacleSpawnPosition = lane.laneposition[spawn].transform.position.y;
        Vector2 position = new Vector2(0, obstacleSpawnPosition);
        return null;
    }
    /// <summary>
    /// Returns the prefab of a random StaticObsArray entry whose flag allows the lane index spawn:
    /// index 0 checks Lane1 and index 3 checks Lane4. A miss retries through recursion, so the
    /// array must be non-empty and at least one entry must allow that lane.
    /// </summary>
    private GameObject StaticObstacleLaneDecider(int spawn)
    {
        int r = Random.Range(0, StaticObsArray.Length);
        switch (spawn)
        {
            case 0:
                if (StaticObsArray[r].Lane1==true)
                {
                    return StaticObsArray[r].GO;
                }
                break;
            case 1:
                if (StaticObsArray[r].Lane2 == true)
                {
                    return StaticObsArray[r].GO;
                }
                break;
            case 2:
                if (StaticObsArray[r].Lane3 == true)
                {
                    return StaticObsArray[r].GO;
                }
                break;
            case 3:
                if (StaticObsArray[r].Lane4 == true)
                {
                    return StaticObsArray[r].GO;
                }
                break;
        }
        return StaticObstacleLaneDecider(spawn);
    }
    /// <summary>
    /// Spawns a random StaticObstacles prefab at x = 0 at the y of lane spawn. Its x is set later
    /// when its group is placed. Random.Range(0, Length) excludes Length, so every prefab can be
    /// chosen, and an empty array throws on the index.
    /// </summary>
    private Transform StaticObjectInstantiating (int spawn, string Tag)
    {
        int randomIndex = Random.Range(0, StaticObstacles.Length);
        Lane lane = FindAnyObjectByType<Lane>();
        float obstacleSpawnPosition = lane.laneposition[spawn].transform.position.y;
        Vector2 position = new Vector2(0, obstacleSpawnPosition);
        return Instantiate(StaticObstacles[randomIndex], position, Quaternion.identity).transform;
    }

    #endregion

    #region Health Pickup System

    void GenerateHealthPickup()
    {
        if (lane == null)
        {
            lane = FindObjectOfType<Lane>();
        }
        float current = ambulanceObjects.MinSpawnRange;

        for (int i = 0; i < ambulanceCount; i++)
        {
            int randomLaneIndex = Random.Range(0, 4);
            float obstacleSpawnPosition = lane.laneposition[randomLaneIndex].transform.position.y;
            if (current <=ambulanceObjects.MaxSpawnRange)
            {
                GameObject ObstacleToSpawn = ambulance;

                Vector2 position = new Vector2(current, obstacleSpawnPosition);
            }
        }
    }
    /// <summary>
    /// Returns null and logs an error when nothing loads from path. The path is relative to a
    /// Resources folder and has no file extension.
    /// </summary>
    GameObject LoadPrefab(string path) // Method to load a prefab from a specific file path using Resources.Load
    {
        GameObject loadedPrefab = Resources.Load<GameObject>(path);
        if (loadedPrefab == null)
        {
            Debug.LogError("Failed to load prefab from Resources: " + path);
        }
        return loadedPrefab;
    }
    #endregion

    #endregion
    /// <summary>
    /// Zeroes the counters that GetValuesInReturnablevalues reports, so each run starts its counts
    /// from zero.
    /// </summary>
    void ResetInitials()
    {
        powerupsGenerated = 0;
        FrontMovingObsCount = 0;
        BackMovingObsCount = 0;
    }
    /// <summary>
    /// Entry point for one generation run. Bot profiles are applied first, the previous root is
    /// torn down, a fresh root is made, the enabled steps run, and the display is refreshed last.
    /// </summary>
    public void GenerateLevelPrefab()
    {
        ResetInitials();
        SaveBotProfile();

        trackOffset = 0f;

        // Static groups are cleared first so staticLists, the flag and the cursor are reset before
        // the old root, and with it the placed obstacles, is destroyed.
        if (generatedObjectsParent != null)
        {
            DeleteStaticObstacles();

            DestroyImmediate(generatedObjectsParent);
        }

        // The new root must exist before any step runs, because the static groups are parented to
        // it.
        CreateGeneratedObjectsParent();

        if(b_Track) GenerateTrack();
        if(b_PowerUps) GeneratePowerups();
        if (b_Obstacle) GenerateObstacles();
        if (b_HealthPicups) GenerateHealthPickup();

        // Runs after all steps so the display reads counts from this run.
        UpdateLevelGeneratorDisplay();
    }

    #region LevelGeneratorDisplay
    private void UpdateLevelGeneratorDisplay()
    {
        LevelGeneratorDisplay display = FindAnyObjectByType<LevelGeneratorDisplay>();
        if (display != null)
        {
            display.UpdateButton();
        }
    }

    #endregion

    #region Ai Logic



    /// <summary>
    /// The spawner array is refreshed even when saving is off. Bot1, Bot2 and Bot3 go to the first
    /// three spawners in the order the search returns them; with fewer spawners, the later profiles
    /// are left unused.
    /// </summary>
    public void SaveBotProfile()
    {
        aiSpawners = null;
        aiSpawners = FindObjectsOfType<AISpawner>();

        if (!b_SaveBotProfile)
        {
            return;
        }

        if (aiSpawners != null)
        {
            if(aiSpawners.Length > 0 && aiSpawners[0] != null)
            {
                AssignAi(aiSpawners[0], Bot1);
            }

            if (aiSpawners.Length > 1 && aiSpawners[1] != null)
            {
                AssignAi(aiSpawners[1], Bot2);
            }

            if (aiSpawners.Length > 2 && aiSpawners[2] != null)
            {
                AssignAi(aiSpawners[2], Bot3);
            }
        }
    }

    /// <summary>
    /// Copies the profile's fields onto the spawner, then resolves the car object by name. The
    /// lookup reads the spawner's carName, so it has to come after that field is copied.
    /// </summary>
    void AssignAi(AISpawner aISpawner, AiProfile aiProfile)
    {
        aISpawner.Aicarlevel = aiProfile.carLevel;

        aISpawner.carName = aiProfile.carName;

        aISpawner.AiName = aiProfile.Profilename.ToString();

        aISpawner.LaneswitchProbabilty = aiProfile.LaneswitchProbabilty;

        aISpawner.RocketDodgeProbabilty = aiProfile.RocketDodgeProbabilty;

        aISpawner.BombDodgeProbabilty = aiProfile.BombDodgeProbabilty;

        aISpawner.OilDodgeProbabilty = aiProfile.OilDodgeProbabilty;

        aISpawner.NpcDodgeProbabilty = aiProfile.NpcDodgeProbabilty;

        aISpawner.Ai_PlayerDodgeProbabilty = aiProfile.Ai_PlayerDodgeProbabilty;

        aISpawner.powerUseProbablity = aiProfile.powerUseProbablity;

        AiCarFinderWithNameEnum(aISpawner.carName, aISpawner);
    }
    #endregion



    #region Car Assign

    /// <summary>
    /// Searches the scene on every access. If no SpawnManager exists, reading AiList from it
    /// throws.
    /// </summary>
    private SpawnManager SpawnManager => FindAnyObjectByType<SpawnManager>();

    /// <summary>
    /// Scans the whole list without stopping, so with duplicate names the last match wins. With no
    /// match, AICar keeps its previous value.
    /// </summary>
    private void AiCarFinderWithNameEnum(CarName carName, AISpawner aISpawner)
    {
        foreach (var car in SpawnManager.AiList)
        {
            if (car.CarName == carName)
            {
                aISpawner.AICar = car.carObj;
            }
        }
    }
    #endregion

    public void AddGeneratedObject(GameObject obj)
    {
        generatedObjects.Add(obj);
    }

    /// <summary>
    /// Resets the placement flag and x cursor, then destroys each holder still alive. Holders
    /// already destroyed during placement compare equal to null under Unity's overloaded equality
    /// and are skipped. StaticObs must be assigned, because its range is read before any null
    /// check.
    /// </summary>
    private void DeleteStaticObstacles()
    {
        allStaticObstaclesPlaced = false;
        PositionX = StaticObs.MinSpawnRange;
        if (staticLists==null)
        {
            return;
        }
        if (staticLists.Count > 0)
        {
            foreach (var staticObject in staticLists)
            {
                if (staticObject.Obj!=null)
                {
                    DestroyImmediate(staticObject.Obj.gameObject);
                }
            }
            staticLists.Clear();
        }
        staticLists.Clear();
    }
    /// <summary>
    /// Removal goes by the "GeneratedLevel" tag rather than the stored root reference, so roots
    /// left by any number of earlier runs are all destroyed. The tag must be defined in the
    /// project, or the search throws.
    /// </summary>
    public void DeleteGeneratedObjects()
    {
        DeleteStaticObstacles();
        trackOffset = 0f;
        generatedObjects.Clear();

        // Find and destroy objects with the "GeneratedLevel" tag
        GameObject[] levelObjects = GameObject.FindGameObjectsWithTag("GeneratedLevel");
        if (levelObjects != null)
        {
            foreach (var levelObject in levelObjects)
            {
                DestroyImmediate(levelObject);
            }
        }
    }

    private void CreateGeneratedObjectsParent()
    {
        generatedObjectsParent = new GameObject("GeneratedLevelObject");
        generatedObjectsParent.tag = "GeneratedLevel";
        generatedObjectsParent.transform.position = Vector3.zero;
    }

    #region Get values stored in Generation
    /// <summary>
    /// Example: with one-, two- and three-lane counts of 3, 2 and 1, so_TotalStaticObstacles is 6.
    /// That is the number of groups requested, not the 10 obstacles they contain, nor the number of
    /// groups that stayed within range.
    /// </summary>
    public ReturnableValues GetValuesInReturnablevalues()
    {
        Returnable.Ai1 = Bot1;
        Returnable.Ai2 = Bot2;
        Returnable.Ai3 = Bot3;
        Returnable.NumberOfTrackSegment = distanceBetweenStartAndFinish;
        Returnable.p_NumberOfPowerpsGenerated = powerupsGenerated;
        Returnable.mo_FrontMovingObstacle = FrontMovingObsCount;
        Returnable.mo_BackMovingObstacle = BackMovingObsCount;
        Returnable.mo_NumberOfMovingObstaclesGenerated = FrontMovingObsCount + BackMovingObsCount;
        Returnable.so_OneLaneSpawnCount = OneLaneSpawnCount;
        Returnable.so_TwoLaneSpawnCount = TwoLaneSpawnCount;
        Returnable.so_ThreeLaneSpawnCount = ThreeLaneSpawnCount;
        Returnable.so_TotalStaticObstacles = OneLaneSpawnCount + TwoLaneSpawnCount + ThreeLaneSpawnCount;
        Returnable.hp_AmbulanceCount = ambulanceCount;
        return Returnable;
    }
    #endregion

    #region SaveData    
    /// <summary>
    /// JsonUtility does not serialize a bare array, so JsonHelper wraps SceneDatas in an object
    /// with an Items field. The Map Data folder must already exist, because File.WriteAllText does
    /// not create directories, and an existing file is overwritten.
    /// </summary>
    public void New_SaveData()
    {
        Debug.Log("Saving data");
        string filePath = Application.dataPath + "/Map Data/New_SaveData.json";

        str_SceneData = JsonHelper.ToJson(SceneDatas, true);

        System.IO.File.WriteAllText(filePath, str_SceneData);
    }
    #endregion

    #region LoadData
    /// <summary>
    /// Reads the file written by New_SaveData and replaces SceneDatas with its Items. A missing
    /// file makes ReadAllText throw before SceneDatas is touched.
    /// </summary>
    public void New_LoadData()
    {
        Debug.Log("Loading data");
        string filePath = Application.dataPath + "/Map Data/New_SaveData.json";

        str_SceneData = System.IO.File.ReadAllText(filePath);
        SceneDatas = JsonHelper.FromJson<SceneData>(str_SceneData);
    }
    #endregion
}

#region Initilizing Classes

/// <summary>
/// Summary of one generation run, filled by GetValuesInReturnablevalues. It is serializable so it
/// shows in the inspector and can be stored inside NewLeveldata.
/// </summary>
[System.Serializable]
public class ReturnableValues
{
    public AiProfile Ai1;
    public AiProfile Ai2;
    public AiProfile Ai3;
    public float NumberOfTrackSegment;

    public float p_NumberOfPowerpsGenerated;

    public float mo_NumberOfMovingObstaclesGenerated;
    public int mo_FrontMovingObstacle;
    public int mo_BackMovingObstacle;

    public int so_TotalStaticObstacles;
    public int so_OneLaneSpawnCount;
    public int so_TwoLaneSpawnCount;
    public int so_ThreeLaneSpawnCount;

    public int hp_AmbulanceCount;
}

/// <summary>
/// One saved level entry inside a SceneData; returnables holds that level's generation summary.
/// </summary>
[System.Serializable]
public class NewLeveldata
{
    public string Location;
    public string str_Json;
    public ReturnableValues returnables;
}


[System.Serializable]
public class SceneData
{
    public SceneName sceneName;
    public List<NewLeveldata> Leveldata;
}

/// <summary>
/// Wraps arrays in a serializable object with a single Items field, because JsonUtility only
/// handles objects at the top level. FromJson expects JSON of that same shape, such as
/// {"Items":[...]}.
/// </summary>
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
        return wrapper.Items;
    }

    public static string ToJson<T>(T[] array)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper);
    }

    // Overload for pretty print
    public static string ToJson<T>(T[] array, bool prettyPrint)
    {
        Wrapper<T> wrapper = new Wrapper<T>();
        wrapper.Items = array;
        return JsonUtility.ToJson(wrapper, prettyPrint);
    }

    [System.Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}

#endregion
