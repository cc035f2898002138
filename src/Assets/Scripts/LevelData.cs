/*
 * Serializable data classes set in the Inspector: level tuning, lane-block probability bounds,
 * random range helpers, AI dodge profiles and per-lane flags for static obstacles.
 */
using UnityEngine;

[System.Serializable]
public class LevelData
{
    public float carSpeed;
    public int raceDuration;
    public int trackLength;
    public int minNumberOfPowerups;
    public int maxNumberOfPowerups;
    
    public int minSpawnRange;
    public int maxSpawnRange;
    public int minObsCount;
    public int maxObsCount;
    public int minObsSpawnRange;
    public int maxObsSpawnRange;
}

[System.Serializable]
public class LaneBlockProbability
{   
    public GameObject laneBlockPrefab;
    public int minProbability;
    public int maxProbability;
    [SerializeField] [ReadOnly] int currentProbability;

}

[System.Serializable]
public class RangeGenerator
{
    public int MinSpawnCount;
    public int MaxSpawnCount;
    public int MinSpawnRange;
    public int MaxSpawnRange;
    public int MinGap;
    public int MaxGap;
    public float MinSpeed;
    public float MaxSpeed;

    /// <summary>
    /// The int overload of Random.Range excludes the maximum, so MinGap 2 and MaxGap 5 return 2, 3
    /// or 4, and equal bounds return the minimum; the other int helpers work the same way.
    /// </summary>
    public int RandomGap()
    {
        return Random.Range(MinGap, MaxGap);
    }
    public int RandomSpawnCount()
    {
        return Random.Range(MinSpawnCount, MaxSpawnCount);
    }
    public int RandomSpawnRange()
    {
        return Random.Range(MinSpawnRange, MaxSpawnRange);
    }

    /// <summary>
    /// The float overload includes both bounds.
    /// </summary>
    public float RandomSpeed()
    {
        return Random.Range(MinSpeed, MaxSpeed);
    }
}

[System.Serializable]
public class AiProfile
{  
    public NPCName Profilename;
    public CarName carName;
    public CarLevel carLevel;
    public float powerUseProbablity;
    public float LaneswitchProbabilty;
    public float RocketDodgeProbabilty;
    public float BombDodgeProbabilty;
    public float OilDodgeProbabilty;
    public float NpcDodgeProbabilty;
    public float Ai_PlayerDodgeProbabilty;
}

[System.Serializable]
public class StaticObsClass
{
    public GameObject GO;
    public bool Lane1;
    public bool Lane2;
    public bool Lane3;
    public bool Lane4;
}
