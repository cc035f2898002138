/*
 * Drives a boss car in a lane-based 2D race; it does nothing until the shared countdown finishes.
 * Each frame it then refreshes the health bar, checks health, tints the tail lights by speed, runs
 * the current state's action, raycasts ahead to pick a lane and moves the car. The state starts as
 * Idle, and BossAttackOn switches it to Attack. In Attack the boss keeps itself 10 to 11 units
 * ahead of the player. Inside that band it shows the health bar, starts the attack animation and
 * aims the gun, while bullets or bombs fire on timers set by the mode flags. Rocket hits cost 30
 * health, and at zero the car becomes a wreck and the finish line is moved beside the player.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class CityBossAI : BossAIBase
{
    /// <summary>
    /// Serialized so it shows in the inspector; Start resets it to Idle.
    /// </summary>
    [SerializeField] private BossState bossState;
    private enum BossState
    {
        Idle,
        Race,
        GunPopup,
        Attack,
        Dead
    }
    /// <summary>
    /// Index into Lane for the lane the car steers toward. Raycast tags and AttackMode_2 overwrite
    /// it, so it must stay below Lane.Length.
    /// </summary>
    [SerializeField] private int randomNumber = 2;
    /// <summary>
    /// TailLight rewrites only the alpha of this color, every frame.
    /// </summary>
    Color ColorToApply = Color.white;
    [Space(5), Header("Health")]
    public float maxHealth = 100f;
    [Space(5), Header("Car Movement")]

    [SerializeField] private float currentmoveSpeed;
    [SerializeField] private float maxmoveSpeed;
    [SerializeField] private float carUpSpeed;
    [SerializeField] private GameObject frontWheel, backWheel;
    [SerializeField] private Transform[] Lane;
    /// <summary>
    /// Eases toward accelerationRate each frame and is added to currentmoveSpeed.
    /// </summary>
    float currentAcceleration;
    public float accelerationRate, accelerationTime;
    /// <summary>
    /// When true, CarMovement zeroes speed and acceleration instead of moving the car.
    /// </summary>
    public bool isDead;
    [SerializeField] private Transform raycastOrigin;
    [SerializeField] private float maxDistance;

    [Space(5), Header("Tail Light")]
    [SerializeField] private SpriteRenderer TailLight1;
    [SerializeField] private SpriteRenderer TailLight2;
    public float currentHealth;

    [SerializeField] private Countdown countdown;
    [SerializeField] private Animator animator;
    [SerializeField] private float MovementFactor;
    [SerializeField] private float finishLineDelay;
    [SerializeField] private GameObject deathExplosion;
    [Space(5), Header("AttackType")]
    [SerializeField] private bool Mode_BulletAttack;
    [SerializeField] private bool Mode_BombAttack;

    [Space(5), Header("Attack Mode Gun")]
    [SerializeField] private Transform gunPivot;
    [SerializeField] private Vector3 Playerpos;
    [SerializeField] private GameObject g_Bullet;
    [SerializeField] private Transform t_BulletSpawnPoint;
    /// <summary>
    /// Seconds gathered toward the next AttackMode_1 shot; it resets to 0 after each shot.
    /// </summary>
    private float attackTimer = 0;
    [SerializeField] float MaxAttackTimerDelay = 3;
    [SerializeField] float MaxLaneChangeDelay = 10;
    [SerializeField] private float ClockLaneChange;
    Coroutine coroutine;
    [Space(3), Header("Bullet Attack Mode")]
    [SerializeField] private bool AttackMode_1;
    [SerializeField] private bool AttackMode_2;

    [SerializeField] private GameObject bombPrefab;
    [SerializeField] private Transform t_BombSpawnPoint;
    [Space(5), Header("Attack Mode Bomb")]
    [SerializeField] float MaxBombAttackTimerDelay = 3;
    [SerializeField] private float RoatatingAngle = 180;
    private float ClockBombTimer;

    [Space(5), Header("BossBar")]
    [SerializeField] private GameObject BossBarParent;
    [SerializeField] Image BarSlider;
    [SerializeField] bool BossBarStatus;
    [Space(5), Header("Audio Clips")]
    [SerializeField] private AudioClip[] bulletSounds;
    [SerializeField] private AudioClip hitAudio;
    [SerializeField] private AudioClip explosionSound;
    [SerializeField] private AudioClip bossDeadAudio;
    AudioSource audioSource;
    [SerializeField] private Sprite Sp_Dead;
    [SerializeField] private SpriteRenderer SpriteRenderer;
    [SerializeField] private GameObject WeaponParent;
    BoxCollider2D boxCollider;
    bool hasShaken;
    /// <summary>
    /// Ratio currentHealth / maxHealth; for example 70 / 100 gives a fill of 0.7.
    /// </summary>
    [SerializeField] private float HealthBarFillAmmount;
    bool bossAttacking;
    [SerializeField] private string Trg_BossAttack;
    [SerializeField] private PlayerCar player;
    [SerializeField] private float distanceFromPlayer;
    Quaternion targetRotation;
    [SerializeField] private float rotationSpeed;
    /// <summary>
    /// Lane index of the boss minus the player's lane, which sets the gun's angle offset.
    /// </summary>
    [SerializeField] private int Diffrance;
    [SerializeField] private Transform T_FinishLine;
    void Start()
    {
        animator = GetComponent<Animator>();
        bossState = BossState.Idle;
        currentHealth = maxHealth;
        audioSource = GetComponent<AudioSource>();
        boxCollider = GetComponent<BoxCollider2D>();
    }
    void Update()
    {
        // The countdown is looked up on the GameManager the first time it is missing. The boss
        // stays frozen until one exists.
        if (countdown == null)
        {
            if (GameManager.instance.GetComponent<Countdown>() != null)
            {
                countdown = GameManager.instance.GetComponent<Countdown>();
            }
            else
            {
                Debug.Log("Countdown is not available");
                return;
            }
        }
        if (!countdown.isCountDownComplete) return;

        // Once dead the bar is forced off, even if MovementAttack turned it on earlier.
        if (bossState == BossState.Dead) BossBarStatus = false;
        if (BossBarStatus)
        {
            HealthBarFillAmmount = currentHealth / maxHealth;
            BarSlider.fillAmount = HealthBarFillAmmount;
        }
        BossBarParent.SetActive(BossBarStatus);
        // Runs before BossStateManager, so the frame in which health reaches zero already runs
        // DeadState.
        CheckHealth();
        TailLight();
        BossStateManager();
        RayTracingCode();
        CarMovement();
        // Keeps health within 0 to maxHealth after every path that changes it.
        currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
    }
    void BossStateManager()
    {
        switch (bossState)
        {
            case BossState.Idle:
                IdleState();
                break;
            case BossState.Race:
                RaceState();
                break;
            case BossState.GunPopup:
                GunPopupState();
                break;
            case BossState.Attack:
                AttackState();
                break;
            case BossState.Dead:
                DeadState();
                break;
        }
    }
    void IdleState()
    {

    }
    void RaceState()
    {

    }
    void GunPopupState()
    {

    }
    void AttackState()
    {
        if (Mode_BulletAttack) BulletFire();
        if (Mode_BombAttack) BombAttack();
    }
    private void DeadState()
    {
        // hasShaken is set only when a CameraShake is found, so the shake is retried each frame
        // until one is.
        if (!hasShaken)
        {
            CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
            if (cameraShake != null)
            {
                cameraShake.Shake(0.25f, 0.2f);
                hasShaken = true;
            }
        }

        // This repeats every frame while dead; the calls are idempotent.
        deathExplosion.SetActive(true);
        boxCollider.enabled = false;
        currentmoveSpeed = 0;
    }

    void CheckHealth()
    {
        if (currentHealth <= 0)
        {
            bossState = BossState.Dead;
        }
    }
    #region Bullet Attack code:
    private void BulletFire()
    {
        // Bullets need bossAttacking, which InitBossAttackMode sets only once the boss is inside
        // the 10 to 11 unit band.
        if (bossAttacking && bossState != BossState.Dead)
        {
            if (AttackMode_1)
            {
                attackTimer += Time.deltaTime;
                if (attackTimer > MaxAttackTimerDelay)
                {
                    attackTimer = 0;
                    FireBulletType1();
                }
            }

            if (AttackMode_2)
            {
                // Every MaxLaneChangeDelay seconds (10 by default) the target lane is set to the
                // player's lane, so the boss moves in line with the player.
                ClockLaneChange += Time.deltaTime;
                if (ClockLaneChange > MaxLaneChangeDelay)
                {
                    ClockLaneChange = 0;
                    randomNumber = player.carlane;
                }
            }
        }
    }
    void FireBulletType1()
    {
        Instantiate(g_Bullet, t_BulletSpawnPoint.position, gunPivot.rotation);
        // Random.Range over ints excludes the upper bound, so the index stays in 0 to Length-1.
        int index = Random.Range(0, bulletSounds.Length);
        audioSource.PlayOneShot(bulletSounds[index]);
    }
    #endregion
    void BombAttack()
    {
        // Unlike bullets, bombs are not gated by bossAttacking; they drop on this timer whenever
        // the state is Attack.
        ClockBombTimer += Time.deltaTime;
        if (ClockBombTimer >= MaxBombAttackTimerDelay)
        {
            DeployBomb();
            ClockBombTimer = 0;
        }
    }
    void DeployBomb()
    {
        Instantiate(bombPrefab, t_BombSpawnPoint.position, t_BombSpawnPoint.rotation);
    }
    #region Raytracing and Movement:
    //Raytracing:
    void RayTracingCode()
    {
        // The raycast runs only after the car has settled within 0.05 units of its target lane's
        // y. This keeps a half-finished lane change from being redirected.
        if (Mathf.Abs(transform.position.y - Lane[randomNumber].position.y) > .05f)
        {
            return;
        }
        Debug.DrawRay(raycastOrigin.position, Vector2.right * maxDistance, Color.green, .01f);
        // The ray points along +x, the direction the car drives, and reaches maxDistance.
        RaycastHit2D hit = Physics2D.Raycast(raycastOrigin.position, Vector2.right, maxDistance);
        if (hit)
        {
            #region Tags:
            // A hit tagged "SOBSLane n" sends the car to lane n. NPC, RoadBlock and untagged hits
            // leave the lane as it is.
            switch (hit.collider.tag)
            {
                case "NPC":break;
                case "RoadBlock": break;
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
            #endregion
        }
    }
    public void InitBossAttackMode()
    {
        // MovementAttack calls this every frame while in the band, so the trigger is set again
        // each of those frames.
        if (animator != null) animator.SetTrigger(Trg_BossAttack);
        bossAttacking = true;
    }
    public override void BossAttackOn()
    {
        bossState = BossState.Attack;
    }
    public void StopAnimation()
    {
        animator.enabled = false;
    }
    public void ResumeAnimation()
    {
        animator.enabled = true;
    }
    void TailLight()
    {
        // Maps speed from the range 3 to maxmoveSpeed onto alpha 0 to 1. With maxmoveSpeed 18, a
        // speed of 10.5 gives (10.5-3)/15 = 0.5. ConvertValue throws if maxmoveSpeed is 3 or less.
        ColorToApply.a = ConvertValue(currentmoveSpeed, 3, maxmoveSpeed, 0, 1);
        // With t = 1, Lerp returns ColorToApply unchanged, so the light's previous color has no
        // effect.
        ColorToApply = Color.Lerp(TailLight1.color, ColorToApply, 1f);
        TailLight1.color = ColorToApply;
        TailLight2.color = ColorToApply;
    }
    void LookAtTarget()
    {
        Diffrance = randomNumber - player.carlane;
        // Adds 5 degrees per lane of difference to a 180 degree base. With the boss in lane 2 and
        // the player in lane 0, the offset is 190.
        RoatatingAngle = 180 + Diffrance * 5;
        Vector2 direction = player.transform.position - gunPivot.position;
        // Atan2 gives the direction from the pivot to the player in degrees, and the lane offset
        // is then added to it.
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg + RoatatingAngle;
        gunPivot.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
    }
    void CarMovement()
    {
        if (player == null)
        {
            // The player is found lazily, and the frame it is found skips movement.
            player = FindObjectOfType<PlayerCar>();
            return;
        }
        Playerpos = player.transform.position;
        // Positive when the boss is ahead of the player along +x.
        distanceFromPlayer = transform.position.x - Playerpos.x;
        if (bossState == BossState.Attack)
        {
            MovementAttack();
        }
        else
        {
            // Race and GunPopup leave the speed to the acceleration code below.
            switch (bossState)
            {
                case BossState.Idle:
                    currentmoveSpeed = player.CurrentCarSpeed;
                    break;
                case BossState.Dead:
                    // On the first dead frame only the renderer is cached; the wreck sprite and
                    // hidden parts appear from the next frame.
                    if (SpriteRenderer == null)
                    {
                        SpriteRenderer = GetComponent<SpriteRenderer>();
                    }
                    else
                    {
                        SpriteRenderer.sprite = Sp_Dead;
                        frontWheel.SetActive(false);
                        backWheel.SetActive(false);
                        WeaponParent.SetActive(false);
                    }
                    currentmoveSpeed = 0;
                    break;
            }
        }
        if (gameObject != null)
        {

            if (!isDead)
            {
                // Eases y toward the target lane while keeping x. The two-argument Vector3 sets z
                // to 0.
                transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, Lane[randomNumber].position.y, carUpSpeed * Time.deltaTime));
                currentAcceleration = Mathf.Lerp(currentAcceleration, accelerationRate, accelerationTime * Time.deltaTime);
                currentmoveSpeed += currentAcceleration * Time.deltaTime;
                // Runs after any state-specific speed change, so maxmoveSpeed caps the speed that
                // MovementAttack set.
                currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 0, maxmoveSpeed);
                transform.Translate(currentmoveSpeed * Time.deltaTime * Vector3.right);
                // Wheels turn by the speed in degrees per frame, with no deltaTime scaling.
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
    void MovementAttack()
    {
        // The band is 10 to 11 units ahead. Too far ahead slows the car by MovementFactor each
        // frame, and too close speeds it up, always within 3 to 18. At exactly 10 or 11 no branch
        // runs.
        if (distanceFromPlayer > 11)
        {
            currentmoveSpeed -= MovementFactor;
            currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 3, 18);
        }
        else if (distanceFromPlayer < 10)
        {
            currentmoveSpeed += MovementFactor;
            currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 3, 18);
        }

        else if(distanceFromPlayer > 10 && distanceFromPlayer < 11)
        {
            BossBarStatus = true;
            InitBossAttackMode();
            LookAtTarget();
            currentmoveSpeed = Mathf.Clamp(currentmoveSpeed, 3, 18);
            // Moves halfway to the player's speed each frame; for example 12 and a player at 8
            // gives 10.
            currentmoveSpeed = Mathf.Lerp(currentmoveSpeed, player.CurrentCarSpeed, .5f);
        }
    }
    /// <summary>
    /// Linear remap with no clamping, so values outside the input range map outside the output
    /// range. It throws when either range is empty or reversed. For example, 5 in the range 0 to 10
    /// maps to 0.5 in the range 0 to 1.
    /// </summary>
    public static float ConvertValue(float value, float initialMin, float initialMax, float convertedMin, float convertedMax)
    {
        if (initialMin >= initialMax)
        {
            throw new System.ArgumentException("Initial min must be less than initial max.");
        }

        if (convertedMin >= convertedMax)
        {
            throw new System.ArgumentException("Converted min must be less than converted max.");
        }

        float convertedValue = convertedMin + (value - initialMin) * (convertedMax - convertedMin) / (initialMax - initialMin);

        return convertedValue;
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Rocket")) RocketDamage();
    }
    #endregion
    //rocket hit:
    public override void RocketDamage()
    {
        // Fixed 30 damage per hit. From 100 health that takes four hits: 70, 40, 10, then -20
        // clamped to 0.
        currentHealth -= 30;
        audioSource.PlayOneShot(hitAudio);
        if (currentHealth <= 0)
        {
            audioSource.PlayOneShot(explosionSound);
            currentHealth = 0;
            // CheckHealth then switches to Dead on the next Update, and DeadState disables the box
            // collider.
            StartCoroutine(Win());
        }
    }
    System.Collections.IEnumerator Win()
    {
        // Turns down the GameManager's AudioSource so the death sounds stand out.
        GameManager.instance.GetComponent<AudioSource>().volume = 0.01f;
        yield return new WaitForSeconds(1f); //Wait for some time to let the explosion complete.
        audioSource.volume = 1;
        audioSource.PlayOneShot(bossDeadAudio); //Boss dead audio
        yield return new WaitForSeconds(finishLineDelay); //Wait for some time to let the audio and animation to finish
        GetComponent<Collider2D>().enabled = false;
        T_FinishLine.position = player.transform.position + new Vector3(3f, 0, 0);
        T_FinishLine.position = new Vector3(T_FinishLine.position.x, -4, T_FinishLine.position.z);
    }
}
