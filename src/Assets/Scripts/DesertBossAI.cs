/*
 * Drives a boss car that paces the player, changes lanes and attacks once triggered. Each frame
 * Update waits for the countdown and refreshes the health bar, then calls CheckHealth,
 * BossStateManager, RayTracingCode and CarMovement in that order. BossAttackOn only sets the
 * Attack state; MovementAttack then holds the boss 10 to 11 units ahead of the player and sets
 * bossAttacking, which RocketFire needs before it fires. Rocket collisions lower health, and at
 * zero the Win coroutine moves the finish line just ahead of the player.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public partial class DesertBossAI : BossAIBase
{
    private enum DesertBossState
    {
        Idle,
        Race,
        GunPopup,
        Attack,
        Dead
    }
    [SerializeField] private DesertBossState bossState;

    [Space(5)]
    [Header("Car Movement")]

    [SerializeField] private float currentmoveSpeed;
    [SerializeField] private float maxmoveSpeed;
    [SerializeField] private float carUpSpeed;
    [SerializeField] private GameObject frontWheel;
    [SerializeField] private GameObject backWheel;
    /// <summary>
    /// Target lane positions, indexed by randomNumber; the raycast can pick indices 0 to 3, so the
    /// array needs at least four entries.
    /// </summary>
    [SerializeField] private Transform[] Lane;
    private float currentAcceleration;
    public float accelerationRate;
    public float accelerationTime;
    public bool isDead;
    /// <summary>
    /// Index into Lane of the lane the boss steers toward; set by RayTracingCode and, in
    /// AttackMode_2, by the player's lane.
    /// </summary>
    [SerializeField] private int randomNumber = 2;
    [SerializeField] private Transform raycastOrigin;
    [SerializeField] private float maxDistance;

    [Space(5)]
    [Header("Health")]

    public float maxHealth = 100;
    [SerializeField] private float MaxAttackTimerDelay = 3;
    public float currentHealth;
    [SerializeField] private Countdown countdown;
    [SerializeField] private Animator animator;
    [SerializeField] private float MovementFactor;
    [SerializeField] private float finishLineDelay;
    [SerializeField] private GameObject deathExplosion;

    [Space(5)]
    [Header("AttackType")]

    [SerializeField] private bool Mode_RocketAttack;
    [SerializeField] private bool Mode_SpikeAttack;

    [Space(5)]
    [Header("Attack Mode Gun")]

    [SerializeField] private Transform gunPivot;
    [SerializeField] private Vector3 Playerpos;
    [SerializeField] private GameObject g_Rocket;
    [SerializeField] private Transform t_RocketSpawnPoint;
    private float attackTimer;
    [SerializeField] private float fireDelay = 0.5f;
    [SerializeField] private float ClockLaneChange;
    [SerializeField] private float MaxLaneChangeDelay = 10f;
    private Coroutine coroutine;

    [Space(5)]
    [Header("Rocket Attack Mode")]
    [SerializeField] private bool AttackMode_1;
    [SerializeField] private bool AttackMode_2;

    [Space(5)]
    [Header("Spike Attack Mode ")]
    [SerializeField] private GameObject backSpike;
    [SerializeField] private GameObject glowSpike;
    [SerializeField] private GameObject refreshSpike;
    [SerializeField] private Transform t_SpikeSpawnPoint;
    [SerializeField] private float MaxSpikeAttackTimerDelay = 3;
    private float ClockBombTimer;

    [Space(5)]
    [Header("BossBar")]

    [SerializeField] private GameObject BossBarParent;
    [SerializeField] private Image BarSlider;
    [SerializeField] private bool BossBarStatus;
    [SerializeField] private float HealthBarFillAmmount;

    [Space(5)]
    [Header("Audio Clips")]
    [SerializeField] private AudioClip[] bulletSounds;
    [SerializeField] private AudioClip explosionSound;
    [SerializeField] private AudioClip bossDeadAudio;


    private AudioSource audioSource;

    [SerializeField] private Sprite Sp_Dead;
    [SerializeField] private SpriteRenderer SpriteRenderer;
    [SerializeField] private GameObject WeaponParent;
    private BoxCollider2D boxCollider;

    [SerializeField] private PlayerCar player;
    /// <summary>
    /// Boss x minus player x; positive when the boss is ahead, since the car moves to the right.
    /// </summary>
    [SerializeField] private float distanceFromPlayer;
    private Quaternion targetRotation;
    [SerializeField]private float rotationSpeed;
    [SerializeField] private int Differance;

    private bool bossAttacking;
    [SerializeField] private string Trg_BossAttack;
    [SerializeField] private Transform T_FinishLine;

    private void Start()
    {
        // audioSource and boxCollider are used later without null checks, so both components must
        // be on this object.
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        boxCollider = GetComponent<BoxCollider2D>();
        bossState = DesertBossState.Idle; 
        currentHealth = maxHealth; 
    }

    private void Update()
    {
        // The Countdown is fetched from the GameManager when needed; until it exists and has
        // finished, the boss does nothing.
        if (countdown == null)
        {
            countdown = GameManager.instance.GetComponent<Countdown>();

            if (countdown == null)
            { Debug.Log("Countdown is not available");
               return;
            }
        }
        if (!countdown.isCountDownComplete) return;

        // The bar shows while the boss is alive, and its fill is the health fraction, e.g. 40 of
        // 100 gives 0.4.
        BossBarStatus=bossState!= DesertBossState.Dead;

        if (BossBarStatus) 
        {
            HealthBarFillAmmount = currentHealth / maxHealth;
            BarSlider.fillAmount = HealthBarFillAmmount;
        }
        BossBarParent.SetActive(BossBarStatus);
        // Once Dead, nothing below runs again, so DeadState and the Dead branch of CarMovement
        // execute at most once: in the frame where CheckHealth switches the state.
        if (bossState == DesertBossState.Dead) return;

        // CheckHealth comes first so that zero health found now reaches the state switch in this
        // same frame.
        CheckHealth();
        BossStateManager();
        RayTracingCode();
        CarMovement();
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
    }
    private void CarMovement()
    {
        if(player==null)
        {
            player = FindObjectOfType<PlayerCar>();
            return;
        }
        Playerpos = player.transform.position;
        distanceFromPlayer = transform.position.x - Playerpos.x;
        if (bossState == DesertBossState.Attack)
        {
            MovementAttack();
        }
        else if (bossState == DesertBossState.Idle)
        {
            // In Idle the boss takes the player's speed each frame, and the acceleration below is
            // then added on top.
            currentmoveSpeed = player.CurrentCarSpeed;
        }
        else if (bossState == DesertBossState.Dead)
        {
            if (SpriteRenderer == null) 
            {
                SpriteRenderer = GetComponent<SpriteRenderer>();
            }
            SpriteRenderer.sprite = Sp_Dead;
            frontWheel.SetActive(false);
            backWheel.SetActive(false);
            WeaponParent.SetActive(false);
            currentmoveSpeed = 0;
        }

        if (gameObject != null)
        {
            if (!isDead)
            {
                // Eases y toward the target lane. With carUpSpeed 5 and a 0.02 s frame the factor
                // is 0.1, so each frame closes 10% of the remaining gap.
                transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y,Lane[randomNumber].position.y, carUpSpeed * Time.deltaTime));
                // Acceleration eases toward accelerationRate, and speed adds it and is capped at
                // 0..maxmoveSpeed, so this cap also applies after MovementAttack's 3..18 clamp.
                currentAcceleration = Mathf.Lerp(currentAcceleration, accelerationRate, accelerationTime * Time.deltaTime);
                currentmoveSpeed += currentAcceleration * Time.deltaTime;
                currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 0, maxmoveSpeed);

                transform.Translate(currentmoveSpeed * Time.deltaTime * Vector3.right);
                frontWheel.transform.Rotate(Vector3.back * currentmoveSpeed);
                backWheel.transform.Rotate(Vector3.back * currentmoveSpeed);
            }
            else
            {
                currentmoveSpeed = 0;
                currentAcceleration = 0;
            }
        }
    }

    private void RayTracingCode()
    {
        // Scanning waits until the boss is within 0.05 units of its target lane's y, so no new
        // lane is chosen while it is still changing lanes.
        if (Mathf.Abs(transform.position.y - Lane[randomNumber].position.y) > 0.05f) return;

        Debug.DrawRay(raycastOrigin.position, Vector2.right * maxDistance, Color.green, 0.01f);
        RaycastHit2D hit = Physics2D.Raycast(raycastOrigin.position, Vector2.right, maxDistance);

        if (hit)
        {
            // An obstacle ahead tagged with a lane name sets that lane as the target; NPC,
            // RoadBlock and any other tag leave it unchanged.
            switch (hit.collider.tag)
            { 
                case "NPC":
                case "RoadBlock":
                    break;
                case "SOBSLane 0":
                    randomNumber = 0;
                    break;
                case "SOBSLane 1":
                    randomNumber = 1;
                    break;
                case "SOBSLane 2":
                    randomNumber = 2;
                    break;
                case "SOBSLane 3":
                    randomNumber = 3;
                    break;
            }          
        }
    }

    private void LookAtTarget()
    {
        if (player != null)
        {
            // Turns the gun about z toward the player; e.g. a direction of (-1, 1) gives an atan2
            // angle of 135 degrees.
            Vector2 direction = (player.transform.position - gunPivot.position);
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            gunPivot.rotation = Quaternion.Euler(new Vector3(0f, 0f, angle));             
        }
    }  
    private void MovementAttack()
    {
        // A gap over 11 slows the boss by MovementFactor and a gap under 10 speeds it up; both
        // results are clamped to 3..18.
        if (distanceFromPlayer > 11f)
        {
            currentmoveSpeed -= MovementFactor;
            currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 3, 18.0f);
        }
        else if (distanceFromPlayer < 10f)
        {
            currentmoveSpeed += MovementFactor;
            currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 3, 18.0f);
        }
        else if (distanceFromPlayer > 10f && distanceFromPlayer < 11f)
        {
            // Inside the band the attack trigger fires every frame, and speed moves halfway to the
            // player's speed, e.g. 12 and 8 give 10.
            BossBarStatus = true;
            InitBossAttackMode();
            currentmoveSpeed = Mathf.Lerp(currentmoveSpeed, player.CurrentCarSpeed, 0.5f);
        }
    }

    public void InitBossAttackMode()
    {
        if (animator != null)
        {
            animator.SetTrigger(Trg_BossAttack);
        }        
        bossAttacking = true;
    }

    public override void BossAttackOn()
    {
        // Firing starts only later, once MovementAttack brings the boss into range and sets
        // bossAttacking.
        bossState = DesertBossState.Attack;

    }

    public void StopAnimation()
    {
        animator.enabled = false;
    }
     public void ResumeAnimation()
    {
        animator.enabled = true; 
    }

    private void RocketFire()
    {
        if (bossAttacking && bossState != DesertBossState.Dead)
        {
            if (AttackMode_1)
            {
                // The timer grows by each frame's time, so a rocket fires on the first frame past
                // MaxAttackTimerDelay, about every 3 s by default.
                attackTimer += Time.deltaTime;

                if (attackTimer > MaxAttackTimerDelay)
                {
                    attackTimer = 0;
                    FireRocketType1();
                }
            }
            if (AttackMode_2)
            {
                ClockLaneChange += Time.deltaTime;
                if(ClockLaneChange>MaxLaneChangeDelay)
                {
                    ClockLaneChange = 0;
                    // Every MaxLaneChangeDelay seconds (10 by default) the target becomes the
                    // player's lane; player.carlane must be a valid Lane index.
                    randomNumber = player.carlane; //  Lane Switch here
                }
            }
        }
    }

    private void FireRocketType1()
    {    
        // The rocket spawns tilted 5 degrees, but its velocity below aims at the player with an
        // extra 6 to 7 degrees.
        Quaternion rotation = Quaternion.Euler(0, 0, 5);
        GameObject bullet = Instantiate(g_Rocket, t_RocketSpawnPoint.position,rotation);

        // The int overload of Random.Range excludes the upper bound, so every index is valid, but
        // bulletSounds must not be empty.
        int randomIndex = UnityEngine.Random.Range(0, bulletSounds.Length);
        audioSource.PlayOneShot(bulletSounds[randomIndex]);

        Vector2 direction = (player.transform.position - t_RocketSpawnPoint.position).normalized;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        float randomValue = UnityEngine.Random.Range(1f, 2f);
       
        // E.g. a player straight to the left gives 180, so the rocket flies at 186 to 187 degrees,
        // at 10 units/s if the prefab has a Rigidbody2D.
        Quaternion bulletRotation = Quaternion.Euler(new Vector3(0f, 0f, angle + randomValue+5));

        Rigidbody2D rb = bullet.GetComponent<Rigidbody2D>();
        if (rb != null)
        {
            float bulletSpeed = 10f;
            rb.linearVelocity = bulletRotation * Vector3.right * bulletSpeed;
        }
    }

    private void SpikeAttack()
    {
        ClockBombTimer += Time.deltaTime;

        if(ClockBombTimer>= MaxSpikeAttackTimerDelay)
        {
            DropSpikes();
            ClockBombTimer = 0;
        }
    }

    private void DropSpikes()
    {
        // Hides the loaded spike and its cover, drops a spike instance, and shows the cover again
        // 3 s later through RefreshSpike.
        backSpike.SetActive(false);//disable spike drop image
        Instantiate(glowSpike, t_SpikeSpawnPoint.position, t_SpikeSpawnPoint.rotation);
        Invoke(nameof(RefreshSpike),3);
        refreshSpike.SetActive(false);

    }
    private void RefreshSpike()
    {
        refreshSpike.SetActive(true);//spawn spike cover
    }

    private void IdleState()
    {
     }

    private void AttackState()
    {
        
        if (Mode_RocketAttack)
        {
            LookAtTarget();
            RocketFire();
        }

        if (Mode_SpikeAttack)
        {
            SpikeAttack();
        }
    }
    private void DeadState()
    {
        deathExplosion.SetActive(true);
        boxCollider.enabled = false;
        currentmoveSpeed = 0;
    }

    private void BossStateManager()
    {
        // Each enum value has one handler; Idle does nothing here because its speed matching
        // happens in CarMovement.
        switch (bossState)
        {
            case DesertBossState.Idle:
                IdleState();
                break;
            case DesertBossState.Dead:
                DeadState();
                break;
            case DesertBossState.GunPopup:
                GunPopupState();
                break;
            case DesertBossState.Attack:
                AttackState();
                break;
            case DesertBossState.Race:
                RaceState();
                break;
        }
    }      
    private void CheckHealth()
    {
        if (currentHealth <= 0)
        {
            bossState = DesertBossState.Dead;
        }    
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Rocket")) RocketDamage();
    }

    public override void RocketDamage()
    {
        // Each hit costs 30. From 100, hits leave 70, 40 and 10; the fourth goes to -20, which is
        // set to 0 and starts the win sequence.
        currentHealth -= 30f;

        if (currentHealth <= 0)
        {
            audioSource.PlayOneShot(explosionSound);
            currentHealth = 0;
            StartCoroutine(Win());
        }
    }
    IEnumerator Win() 
    {
        // Lowers the GameManager's audio to 0.01, waits 1 s, then plays the boss-death clip at
        // full volume.
        GameManager.instance.GetComponent<AudioSource>().volume = 0.01f;
        yield return new WaitForSeconds(1f);
        audioSource.volume = 1f;
        audioSource.PlayOneShot(bossDeadAudio);
        // After finishLineDelay the boss stops colliding, and the finish line moves 3 units ahead
        // of the player on x, at a fixed y of -3.5.
        yield return new WaitForSeconds(finishLineDelay);
        GetComponent<Collider2D>().enabled = false;
        T_FinishLine.position=player.transform.position + new Vector3(3,0,0);
        T_FinishLine.position = new Vector3(T_FinishLine.position.x, -3.5f, T_FinishLine.position.z);

    }
}
