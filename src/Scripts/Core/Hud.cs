/*
 * Drives the race HUD every frame. Start caches the finish line, the tagged start line and the
 * straight-line distance between them, so it must run before any progress is shown. LateUpdate
 * first finds the countdown, the player and three AI cars, repeating the search each frame until
 * all are present. It then ranks the four cars by distance to the finish and writes speed, the two
 * speed fills, progress and the player's place. Other scripts read the ranking through
 * GetPlayerPos and GetSortedCarArray.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Hud : MonoBehaviour
{
    /// <summary>
    /// Filled once with four entries: slots 0 to 2 hold the AI cars and slot 3 holds the player.
    /// </summary>
    List<Carsinrace> carsinrace = new List<Carsinrace>(4);

    [SerializeField] TextMeshProUGUI t_Speed;
    [SerializeField] TextMeshProUGUI t_Progresss;
    [SerializeField] TextMeshProUGUI t_pos;
    [SerializeField] TextMeshProUGUI t_Time;
    [SerializeField] TextMeshProUGUI t_RemainingTime;
    [SerializeField] Image i_HealthBar;
    [SerializeField] Image i_LeftSpeed;
    [SerializeField] Image i_RightSpeed;

    /// <summary>
    /// If the inspector gives two or fewer cars, this is replaced by every AICar in the scene, and
    /// only the first three are used.
    /// </summary>
    [SerializeField] AICar[] a_Ai;
    int pos;
    [SerializeField] Transform Ai1, Ai2, Ai3;

    /// <summary>
    /// Distances to the finish line, recomputed every LateUpdate once all four cars are known.
    /// </summary>
    [SerializeField] float pos_ai1, pos_ai2, pos_ai3, pos_player;

    /// <summary>
    /// Stays null until the player and all three AI are found; it is ordered from nearest to the
    /// finish to farthest.
    /// </summary>
    public Carsinrace[] sortedCars;

    float speedFillAmount;

    [SerializeField] CityBossAI BossCar;
    PlayerCar playerCar;
    float playerMaxSpeed;
    float speed;
    Transform Finishline;
    Transform Startline;
    float DistanceBetweenStartAndFinish;
    float DistanceBetweenPlayerAndFinish;
    float DistancePercentage;
    Countdown countdown;

    [SerializeField] bool isBossLevel;
    [SerializeField] bool isTimeAttackLevel;

    void Start()
    {
        // A FinishLine is preferred, and a TimeAttackFinishLine is used only when no FinishLine
        // exists.
        if (FindObjectOfType<FinishLine>() != null)
        {
            Finishline = FindObjectOfType<FinishLine>().transform;
        }
        else if (FindObjectOfType<TimeAttackFinishLine>() != null)
        {
            Finishline = FindObjectOfType<TimeAttackFinishLine>().transform;
        }

        Startline = GameObject.FindGameObjectWithTag("StartLine").transform;
        // Vector2.Distance ignores z, so all progress and ranking is measured in the XY plane.
        DistanceBetweenStartAndFinish = Vector2.Distance(Startline.position, Finishline.position);
    }

    public int GetPlayerPos()
    {
        // Holds a 1-based place. It stays 0 until the ranking loop runs, which never happens on
        // boss or time-attack levels.
        return pos;
    }

    public Carsinrace[] GetSortedCarArray()
    {
        return sortedCars;
    }

    private void LateUpdate()
    {
        // Set-up countdown, cars and player.
        {
            if (countdown == null) { countdown = FindObjectOfType<Countdown>(); }
            if (Ai1 == null || Ai2 == null || Ai3 == null || playerCar == null)
            {
                if (playerCar == null)
                {
                    playerCar = FindObjectOfType<PlayerCar>();
                }

                // The search and the assignment happen on different frames. For example, with two
                // inspector cars, frame one fills a_Ai from the scene and a later frame takes its
                // first three.
                if (a_Ai.Length <= 2)
                {
                    a_Ai = FindObjectsOfType<AICar>();
                }
                else
                {
                    Ai1 = a_Ai[0].transform;
                    Ai2 = a_Ai[1].transform;
                    Ai3 = a_Ai[2].transform;

                    // Starting from an empty list, the loop adds Capacity, which is four entries.
                    if (carsinrace.Count < 3)
                    {
                        for (int i = 0; i < carsinrace.Capacity; i++)
                        {
                            carsinrace.Add(new Carsinrace());
                        }
                    }
                }
            }
        }

        // Calculate position
        if (Ai1 != null && Ai2 != null && Ai3 != null && playerCar != null)
        {
            // Calculate distances to finish line
            pos_ai1 = Vector2.Distance(Ai1.position, Finishline.position);
            pos_ai2 = Vector2.Distance(Ai2.position, Finishline.position);
            pos_ai3 = Vector2.Distance(Ai3.position, Finishline.position);
            // Ranking uses straight-line distance to the finish, not distance along the track.
            pos_player = Vector2.Distance(playerCar.transform.position, Finishline.position);

            // Assign distances to the carsinrace array
            carsinrace[0].dist = pos_ai1;
            carsinrace[0].aicarScript = Ai1.GetComponent<AICar>();
            carsinrace[0].name = carsinrace[0].aicarScript.AiProfileName;

            carsinrace[1].dist = pos_ai2;
            carsinrace[1].aicarScript = Ai2.GetComponent<AICar>();
            carsinrace[1].name = carsinrace[1].aicarScript.AiProfileName;

            carsinrace[2].dist = pos_ai3;
            carsinrace[2].aicarScript = Ai3.GetComponent<AICar>();
            carsinrace[2].name = carsinrace[2].aicarScript.AiProfileName;

            // OrderBy is a stable sort, so on equal distances the AI slots stay ahead of the
            // player.
            carsinrace[3].dist = pos_player;
            carsinrace[3].name = "You";
            carsinrace[3].isplayer = true;

            // Sort by distance
            sortedCars = carsinrace.OrderBy(c => c.dist).ToArray();
        }


        if (playerCar != null && t_Speed != null)
        {
            // Falls back to the object tagged PosUI when no position text is assigned.
            if (t_pos == null) { t_pos = GameObject.FindGameObjectWithTag("PosUI").GetComponent<TextMeshProUGUI>(); }

            // The same 7.2 factor scales both speed and max speed, so it cancels in the fill
            // ratio. For example, 10 and 25 give 72 and 180, a fill of 0.4.
            speed = playerCar.CurrentCarSpeed * 7.2f;
            t_Speed.text = speed.ToString("0");

            playerMaxSpeed = playerCar.CachePlayerMaxSpeed * 7.2f;
            speedFillAmount = speed / playerMaxSpeed;
            i_LeftSpeed.fillAmount = speedFillAmount;
            i_RightSpeed.fillAmount = speedFillAmount;

            if (isBossLevel)
            {
                if (BossCar == null) { BossCar = FindObjectOfType<CityBossAI>(); }
                if (BossCar != null)
                {
                    // Progress is damage dealt. For example, 30 health out of 120 gives 25, which
                    // shows as 75%.
                    var bossHealthPercentage = (BossCar.currentHealth / BossCar.maxHealth) * 100f;
                    bossHealthPercentage = 100 - bossHealthPercentage;

                    t_Progresss.text = bossHealthPercentage.ToString("0") + "%";
                }
            }
            else
            {
                DistanceBetweenPlayerAndFinish = Vector2.Distance(playerCar.transform.position, Finishline.position);
                // For example, with 200 between start and finish and the player 50 from the
                // finish, (1 - 0.25) * 100 rounds up to 75. Standing behind the start gives a
                // negative value, which the next line clamps to 0.
                DistancePercentage = Mathf.CeilToInt((1 - (DistanceBetweenPlayerAndFinish / DistanceBetweenStartAndFinish)) * 100);
                DistancePercentage = Mathf.Clamp(DistancePercentage, 0, 100);

                if (DistancePercentage <= 100)
                {
                    t_Progresss.text = DistancePercentage.ToString() + "%";
                }
                else
                {
                    t_Progresss.text = 0.ToString() + "%";
                    Debug.LogWarning("Error on the progress");
                }
            }

            // These modes show no place and return before the ranking loop.
            if (isBossLevel || isTimeAttackLevel)
            {
                t_pos.text = "-/-";
                return;
            }

            if (sortedCars == null) { return; }

            for (int i = 0; i < sortedCars.Length; i++)
            {
                if (sortedCars[i].isplayer)
                {
                    pos = i + 1;
                }
                else
                {
                    // An AI entry copies its finished flag from its AICar each frame.
                    sortedCars[i].passedFinishline = sortedCars[i].aicarScript.passedFinishline;
                }

                if (!sortedCars[i].passedFinishline)
                {
                    // Entries not yet flagged as finished get a fresh time every frame, so the
                    // stored time stops changing once the flag turns true.
                    sortedCars[i].passedTime = countdown.EndTime(true);
                }
            }

            // The field size is written as a fixed 4, matching the four slots.
            t_pos.text = pos.ToString() + "/4";
        }
    }
}
