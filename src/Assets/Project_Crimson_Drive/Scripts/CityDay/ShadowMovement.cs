/*
 * Drives a shadow marker and a chasing character at the end of the city-day level. Start begins a
 * random lane pick every 2 seconds and a timed sequence that, after 5 seconds, stops the lane
 * picks, sets chaseComplete and enables the trigger collider. While StopChasing is set, Update
 * slides the shadow toward the picked lane, or toward the player car's lane once chaseComplete is
 * set. While the player stays in the trigger, delayed attacks stop the car and switch the chasing
 * character to following the car through HitCar.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowMovement : MonoBehaviour
{
    [SerializeField] private int randomNumber;
    [SerializeField] private GameObject shadow;
    /// <summary>
    /// Found by the "Lane" tag in Start; its Lane component's laneposition entries give the y of
    /// each lane, indexed either by randomNumber or by the car's carlane.
    /// </summary>
    GameObject lane;
    public bool chaseComplete = false;
    public float shadowUpSpeed;
    [SerializeField] GameObject playerCar;
    /// <summary>
    /// Shared SmoothDamp state for both the shadow follow and the HitCar follow in Update.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    [SerializeField] private float smoothTime = 0.3f;
    public float offset;
    [SerializeField] private GameObject superman;
    [SerializeField] private GameObject supermanChase;
    [SerializeField] private BoxCollider2D boxCollider;
    public bool StopChasing = false;
    public bool HitCar = false;


    private void Start()
    {
        playerCar = GameObject.FindGameObjectWithTag("Player");
        InvokeRepeating("ShadowChangeLane", 0.5f, 2f);
        lane = GameObject.FindGameObjectWithTag("Lane");
        StartCoroutine(ChaseComplete(5f));
    }

    private void Update()
    {
        if (StopChasing)
        {
            if (chaseComplete == false)
            {
                // Only y is eased, by a Lerp factor of shadowUpSpeed times deltaTime, and z
                // becomes 0 because the two-argument Vector3 constructor is used.
                shadow.transform.position = new Vector3(shadow.transform.position.x, Mathf.Lerp(shadow.transform.position.y, lane.GetComponent<Lane>().laneposition[randomNumber].position.y, shadowUpSpeed * Time.deltaTime));
            }
            else
            {
                Vector3 targetPosition1 = new Vector3(playerCar.transform.position.x, lane.GetComponent<Lane>().laneposition[playerCar.GetComponent<PlayerCar>().carlane].position.y, supermanChase.transform.position.z);
                // Target is the car's x, the y of the car's current lane and the chasing
                // character's z.
                shadow.transform.position = Vector3.SmoothDamp(shadow.transform.position, targetPosition1, ref velocity, smoothTime);
                Debug.Log("HelloThere" + playerCar.GetComponent<PlayerCar>().carlane);
            }
        }

        if (HitCar)
        {
            Vector3 targetPosition1 = new Vector3(playerCar.transform.position.x, playerCar.transform.position.y, supermanChase.transform.position.z);
            supermanChase.transform.position = Vector3.SmoothDamp(supermanChase.transform.position, targetPosition1, ref velocity, smoothTime);
        }
    }
    private void ShadowChangeLane()
    {
        // The int overload excludes the upper bound, so the result is 0 to 3, and laneposition
        // needs at least four entries.
        randomNumber = Random.Range(0, 4);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // StartCoroutine runs AttackDone up to its first yield at once, so this call reads
            // AttackFlag before the next line sets it. On the first overlapping step the flag is
            // still false and that coroutine ends at once; later steps start coroutines that see
            // true.
            StartCoroutine(AttackDone(3f));
            superman.GetComponent<CityDayLevelEndAnimation>().AttackFlag = true;

        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            superman.GetComponent<CityDayLevelEndAnimation>().AttackFlag = false;
        }
    }

    private IEnumerator AttackDone(float duration)
    {
        if (superman.GetComponent<CityDayLevelEndAnimation>().AttackFlag)
        {
            // The flag is not read again after this wait, so leaving the trigger later does not
            // cancel an attack already waiting.
            yield return new WaitForSeconds(duration);
            playerCar.GetComponent<PlayerCar>().MaxSpeed = 0;
            supermanChase.GetComponent<Animator>().SetTrigger("TurnTohit");
            HitCar = true;
            superman.GetComponent<CityDayLevelEndAnimation>().isMoving = false;
        }
    }
    /// <summary>
    /// Timeline from Start: 5 s stop lane picks and enable the collider, 7 s clear StopChasing, 9 s
    /// detach the shadow from its parent and set the level-end animation's smoothTime to 200.
    /// </summary>
    private IEnumerator ChaseComplete(float duration)
    {
        yield return new WaitForSeconds(duration);
        CancelInvoke("ShadowChangeLane");
        chaseComplete = true;
        shadowUpSpeed = 0;
        boxCollider.enabled = true;
        yield return new WaitForSeconds(2f);
        StopChasing = false;
        yield return new WaitForSeconds(2);
        shadow.transform.parent = null;
        superman.GetComponent<CityDayLevelEndAnimation>().smoothTime = 200f;


    }
}
