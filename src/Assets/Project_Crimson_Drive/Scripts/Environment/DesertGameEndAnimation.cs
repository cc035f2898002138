/*
 * Controls the scorpion that ends the desert level. It follows the player car for followTimer
 * seconds and, once the car touches it, throws acid on a repeating timer. Start sets the acid's
 * damage from the difficulty, marks the car's level end as started and keeps the trigger off for
 * the first 4 seconds. Each frame the scorpion tracks only the car's x while the car keeps its
 * lane, and both x and y while the car is changing lanes. After three throws it stops throwing and
 * follows far more slowly.
 */
using UnityEngine;
using System.Collections;

public class DesertGameEndAnimation : MonoBehaviour
{
    [SerializeField] private LevelType levelType;

    [Header("Movement Variables")]
    public float moveSpeed;
    public float followTimer;
    public float smoothTime;
    private bool isChangingLanes;

    [Header("Damage Variables")]
    public float attackCD;
    public float attackNumber;
    private float timer;

    [Header("Extra Variables")]
    [SerializeField] private GameObject playerCar;
    [SerializeField] private Transform shootingPoint;
    [SerializeField] private GameObject acidPrefab;
    [SerializeField] private Animator acidAnimator;
    private Vector3 velocity = Vector3.zero;
    private Animator animator;
    private AudioSource audioSource;
    private BoxCollider2D boxCollider2D;
    /// <summary>
    /// Counts throws; once it passes 2, Update cancels further throws.
    /// </summary>
    private int acidCounter;
    private Vector3 offset;

    private void Start()
    {
        AcidDamage acidDamage = GetComponentInChildren<AcidDamage>();
        if (acidDamage != null)
        {
            LevelTypeManagement(acidDamage);
        }
        playerCar = GameObject.FindGameObjectWithTag("Player");
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(FindPlayerGameobject());
        boxCollider2D = GetComponent<BoxCollider2D>();
        playerCar.GetComponent<PlayerCar>().levelEndStarted = true;
        Debug.Log("level ender started");
        // Enabled again by EnableCollider 4 s later, so contact during the entry cannot start an
        // attack.
        boxCollider2D.enabled = false;
        Invoke("EnableCollider", 4f);
    }

    private void LevelTypeManagement(AcidDamage acidDamage)
    {
        // Longer and stronger acid with harder levels: EASY 20 s at 1 per second, MEDIUM 27 s at
        // 1.5, HARD 35 s at 2.
        switch (levelType)
        {
            case LevelType.EASY:
                acidDamage.damageDuration = 20f;
                acidDamage.damagePerSecond = 1f;
                break;
            case LevelType.MEDIUM:
                acidDamage.damageDuration = 27f;
                acidDamage.damagePerSecond = 1.5f;
                break;

            case LevelType.HARD:
                acidDamage.damageDuration = 35f;
                acidDamage.damagePerSecond = 2f;
                break;
        }
    }

    private void Update()
    {
        if (playerCar == null)
        {
            playerCar = GameObject.FindGameObjectWithTag("Player");
        }
        // Movement runs before isChangingLanes is refreshed, so it uses the previous frame's
        // lane-change state.
        ScorpionMovement();
        isChangingLanes = playerCar.GetComponent<PlayerCar>().hasLaneChanged;

        if (acidCounter > 2)
        {
            CancelInvoke("ThrowAcid");
            // A larger smoothTime makes SmoothDamp lag much further behind the car.
            smoothTime = 10f;
        }
    }

    private void ScorpionMovement()
    {
        // timer stops growing once it passes followTimer, so the scorpion then stops moving.
        if (gameObject != null && timer <= followTimer)
        {
            timer += Time.deltaTime;
            if (!isChangingLanes)
            {
                // The target keeps the scorpion's own y, so it stays in its lane and only keeps
                // pace 1.2 units ahead of the car.
                offset = new Vector3(playerCar.transform.position.x + 1.2f, transform.position.y, 0);
                // moveSpeed is SmoothDamp's maximum speed, capping how fast the scorpion can close
                // the gap.
                transform.position = Vector3.SmoothDamp(transform.position, offset, ref velocity, smoothTime, moveSpeed);
            }

            else
            {
                DampingMovement();
            }
        }
    }

    private void DampingMovement()
    {
        offset = new Vector3(playerCar.transform.position.x + 1.2f, playerCar.transform.position.y, 0);
        transform.position = Vector3.SmoothDamp(transform.position, offset, ref velocity, smoothTime, moveSpeed);
    }

    private void EnableCollider()
    {
        boxCollider2D.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player") && playerCar != null)
        {
            StartCoroutine(AttackDelay());
        }
    }

    private void ThrowAcid()
    {
        // Spawned as a child of shootingPoint to take its position, then detached so it does not
        // move with the scorpion.
        GameObject acid = Instantiate(acidPrefab, shootingPoint);
        acid.transform.parent = null;
        animator.SetTrigger("HitOver");
        acidCounter++;
    }



    private IEnumerator AttackDelay()
    {
        yield return new WaitForSeconds(attackCD);
        animator.SetTrigger("HitPlayer");
        // The first throw comes attackNumber seconds after the HitPlayer trigger, then every 3 s.
        // Each new player contact adds another repeating schedule.
        InvokeRepeating("ThrowAcid", attackNumber, 3f);

    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Runs for any collider leaving, not only the player.
        Time.timeScale = 1f;
        animator.SetTrigger("HitOver");

    }

    private IEnumerator FindPlayerGameobject()
    {
        yield return new WaitForSeconds(1f);
        playerCar = GameObject.FindGameObjectWithTag("Player");
    }


}
