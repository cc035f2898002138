/*
 * Holds inspector settings for one car: the type, name and level that select it, the resulting
 * prefab, and its health, speed, acceleration, deceleration and handling values.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarStatsGeneration : MonoBehaviour
{


    #region   PreCheck  Stuff
    [SerializeField] private SpawnManager spawnManager;
    [SerializeField] private CarType carType;
    [SerializeField] private CarName carName;
    [SerializeField] private CarLevel CarLevel;

    [HideInInspector]
    public CarStats carstat;

    [Space(20)]
    [Header("Selected Prefab Car")]
    [ReadOnly]
    [SerializeField] private GameObject Car;
    public float MaxHealth;
    public float MaxSpeed;
    public float AccelerationRate;
    public float AccelerationTime;
    public float DecelerationTime;
    public float Handeling;
    private float PowerUseProbability;
    /// <summary>
    /// Chances that an AI car dodges an obstacle or uses each power-up, set in the inspector.
    /// </summary>
    [Header("Ai Car")]
    [SerializeField] private float ObstacleDodgeProbability;

    [SerializeField] private float RocketUseProbabilty;
    [SerializeField] private float ShieldUseProbabilty;
    [SerializeField] private float GreaseUseProbabilty;
    [SerializeField] private float NitroUseProbabilty;
    [SerializeField] private float BoomUseProbabilty;




    #endregion
}
