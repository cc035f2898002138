/*
 * Runs the shadow-and-attack sequence that can end the run. The difficulty in levelType sets
 * Delay, which is both how long the player must stay inside the shadow's trigger and how long the
 * hit waits once the shadow reaches the car. Start begins random lane picks and a timed sequence
 * that enables the trigger after 5 seconds. Once the overlap lasts longer than Delay, AttackDone
 * destroys the player unless the shield is on, and after Delay2 it tells SupermanLevelEnder
 * through HitCar to follow the car. DestroyPlayer stops the car, deals damage, places smoke and
 * road-crack effects and sets the game-over flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShadowTracer : MonoBehaviour
{

    [SerializeField] private GameObject shadow;
    [SerializeField] private GameObject playerCar;
    [SerializeField] private GameObject superman;
    [SerializeField] private GameObject supermanChase;
    [SerializeField] private GameObject roadCrackEffect;
    [SerializeField] private GameObject smokeEffect;
    [SerializeField] private CameraShake cameraShake;
    [SerializeField] private LevelType levelType;
    /// <summary>
    /// Set only in Start from levelType; for a level type outside the three cases it stays 0, so
    /// any overlap longer than zero starts an attack.
    /// </summary>
    float Delay;
    [SerializeField] private float Delay2;
    [SerializeField] private BoxCollider2D boxCollider;
    [SerializeField] private int randomNumber;
    public float offset;
    /// <summary>
    /// Seconds of continuous player overlap, grown in OnTriggerStay2D and reset to 0 on an attack
    /// or on exit.
    /// </summary>
    public float timer;
    public float shadowUpSpeed;
    public bool chaseComplete = false;
    /// <summary>
    /// True while the player is inside the trigger after an attack has started; read by AttackDone
    /// and by ChaseComplete.
    /// </summary>
    public bool ShadowFlag = false;
    public bool StopChasing = false;
    GameObject lane;
    int AttackDuration;


    [Header("Extra Variables")]
    public bool HitCar = false;

    private Vector3 velocity = Vector3.zero;
    [SerializeField] private float smoothTime = 0.3f;
    private bool attackStarted = false;
    private Vector3 playerCarInititalPosition;
    /// <summary>
    /// Set by AttackDone1; it ends the per-frame work in Update.
    /// </summary>
    private bool followshadow = false;

    private void Start()
    {
        attackStarted = false;
        Debug.Log(levelType);
        switch (levelType)
        {
            case LevelType.EASY:
                Delay = 1.4f;
                break;

            case LevelType.MEDIUM:
                Delay = 1f;
                break;
            case LevelType.HARD:
                Delay = 0.8f;
                break;
        }
        playerCar = GameObject.FindGameObjectWithTag("Player");
        InvokeRepeating("ShadowChangeLane", 0.5f, 2f);
        lane = GameObject.FindGameObjectWithTag("Lane");
        // Timeline from Start: 5 s stop lane picks, set chaseComplete and enable the collider, 7 s
        // clear StopChasing and play the attack sound, 8 s detach the shadow.
        StartCoroutine(ChaseComplete(5f));
    }

    private void ShadowChangeLane()
    {
        randomNumber = Random.Range(0, 4);
    }

    private IEnumerator ChaseComplete(float duration)
    {
        yield return new WaitForSeconds(duration);
        CancelInvoke("ShadowChangeLane");
        chaseComplete = true;
        shadowUpSpeed = 0;
        boxCollider.enabled = true;
        yield return new WaitForSeconds(2f);
        StopChasing = false;
        superman.GetComponent<SupermanLevelEnder>().PlayAttackSound();
        yield return new WaitForSeconds(1);
        shadow.transform.parent = null;
        // Only when the player is not in the shadow at that moment does the chasing character get
        // the slower smoothTime of 20.
        if (!ShadowFlag)
        {
            superman.GetComponent<SupermanLevelEnder>().smoothTime = 20f;
        }

    }



    private void Update()
    {
        if (StopChasing)
        {
            Debug.Log("1...................");
            // Until followshadow is set, this block runs every frame, so a new AttackDone1
            // coroutine starts each frame. The first one to finish, Delay seconds later, sets
            // followshadow and stops further starts.
            if (chaseComplete && !followshadow)
            {

                Debug.Log("!follow Shadow");

                // The target sits 4 units ahead of the car in x, on the y of the car's current
                // lane.
                Vector3 targetPosition1 = new Vector3(playerCar.transform.position.x + 4f, lane.GetComponent<Lane>().laneposition[playerCar.GetComponent<PlayerCar>().carlane].position.y, supermanChase.transform.position.z);
                shadow.transform.position = Vector3.SmoothDamp(shadow.transform.position, targetPosition1, ref velocity, smoothTime);

                transform.SetParent(null);
                // Stops SupermanLevelEnder's own Update from moving the chasing character while
                // this sequence controls it.
                superman.GetComponent<SupermanLevelEnder>().enabled = false;
                StartCoroutine(AttackDone1(Delay));
            }
        }
    }

    private IEnumerator AttackDone1(float duration)
    {
        yield return new WaitForSeconds(duration);
        chaseComplete = true;
        followshadow = true;
        supermanChase.GetComponent<Animator>().SetTrigger("HitThecar");
        shadow.GetComponent<SpriteRenderer>().enabled = false;
        // Example: with the shadow at (10, 2, 0), the target is (9.5, 1, 0).
        Vector3 shadowpos = new Vector3(shadow.transform.position.x - .5f, shadow.transform.position.y - 1f, shadow.transform.position.z);
        // A single SmoothDamp step at half the smoothTime, taken once per finishing coroutine, not
        // a full move to the target.
        supermanChase.transform.position = Vector3.SmoothDamp(supermanChase.transform.position, shadowpos, ref velocity, smoothTime * 0.5f);


    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Time.deltaTime inside a physics callback is the fixed step, so this adds up the
            // overlap time. With Delay 0.8 (HARD) an attack starts after roughly 0.8 s inside the
            // trigger, and then again after each further 0.8 s.
            timer += Time.deltaTime;
            Debug.Log(timer);
            if (timer > Delay)
            {
                Debug.Log("2...................");
                ShadowFlag = true;
                StartCoroutine(AttackDone(Delay2));
                timer = 0f;
            }

        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Debug.Log("Trigger Out...................");
            ShadowFlag = false;
            timer = 0f;
        }
    }




    private IEnumerator AttackDone(float duration)
    {
        // Damage does not wait for Delay2; DestroyPlayer starts at once unless the car's shield is
        // on.
        if (!playerCar.GetComponent<PlayerCar>().isShieldOn)
        {
            StartCoroutine(DestroyPlayer());
        }



        // ShadowFlag is checked before the wait, so the hit trigger still fires after Delay2 even
        // if the player has left by then.
        if (ShadowFlag)
        {
            Debug.Log("Flag True..............................");
            yield return new WaitForSeconds(duration);
            supermanChase.GetComponent<Animator>().SetTrigger("HitThecar");
            superman.GetComponent<SupermanLevelEnder>().HitCar = true;
            attackStarted = false;
        }
    }


    public IEnumerator DestroyPlayer()
    {
        Debug.Log("Destroy Player Call Happened..........................................");

        // Looked up at each call rather than taken from the serialized field, and checked for null
        // before each use.
        cameraShake = FindAnyObjectByType<CameraShake>();
        yield return new WaitForSeconds(0.3f);
        // Slows the car to 1 for 0.3 s before it is stopped fully.
        playerCar.GetComponent<PlayerCar>().MaxSpeed = 1f;
        if (cameraShake != null)
        {
            cameraShake.Shake(0.1f, 0.2f);
        }

        else
        {
            Debug.LogError("Camera Shake component not found");
        }

        playerCar.GetComponent<PlayerCar>().TakeDamage(100f);

        yield return new WaitForSeconds(0.3f);
        playerCar.GetComponent<PlayerCar>().MaxSpeed = 0f;
        smokeEffect.SetActive(true);
        roadCrackEffect.SetActive(true);
        // The effects are turned on and then moved to the car in the same frame, so they appear at
        // the car's position. The road crack sits 0.5 right and 1.2 below it.
        GameManager.instance.isGameOver = true;
        smokeEffect.transform.position = playerCar.transform.position;
        roadCrackEffect.transform.position = playerCar.transform.position + new Vector3(0.5f, -1.2f, 0);
        yield return new WaitForSeconds(1.5f);
        if (cameraShake != null)
        {
            cameraShake.enabled = false;
        }

    }


}
