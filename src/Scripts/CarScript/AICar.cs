/*
 * Drives a computer-controlled race car every frame. It accelerates toward a top speed loaded from
 * CarStats and eases its y position toward the lane picked by index. It casts three rays forward,
 * up and down, and their hit tags trigger lane switches and power-up use. Collisions and triggers
 * apply damage, stop the car, or start skids, shocks and a blink period in which the collider is
 * off and damage is ignored. Update maps the held power-up's name to a probability, and
 * AIPowerUpUse fires the matching action. At zero health a death trigger plays, then a coroutine
 * disables every child box collider and this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AICar : MonoBehaviour
{
    [Header("Component References")]
    [SerializeField] private AiCarCanvas aiCarCanvas;
    [SerializeField] private Image healthBar;
    [SerializeField] private GameObject sparkFX;
    [SerializeField] private GameObject healthVFX;
    [SerializeField] private GameObject carSmoke;
    [SerializeField] private GameObject frontWheel;
    [SerializeField] private GameObject backWheel;
    [SerializeField] private SpriteRenderer carShadow;
    [SerializeField] private SpriteRenderer AIcarSprite;
    [SerializeField] private SpriteRenderer frontTyre;
    [SerializeField] private SpriteRenderer backTyre;
    [SerializeField] private Animator animator;
    [SerializeField] private AudioClip hitaudio;
    [SerializeField] private AudioSource audioSource;
    /// <summary>
    /// The car's own collider: blinking switches it off, and the shield turns it into a trigger.
    /// </summary>
    BoxCollider2D boxCollider;

    [Header("Weapon References")]
    [SerializeField] private Transform frontshootingPoint;
    [SerializeField] private Transform backshootingPoint;
    [SerializeField] private GameObject rocketPrefab;
    [SerializeField] private GameObject shieldPrefab;
    [SerializeField] private GameObject nitroPrefab;
    [SerializeField] private GameObject shockEffect;
    [SerializeField] private GameObject bombPrefab;
    [SerializeField] private GameObject electricBallPrefab;
    [SerializeField] private GameObject greaseSpill;

    [Header("Pickup Variables")]
    [SerializeField] private GameObject powerupHolder;
    public PowerUp powerUp;
    public bool hasPowerUp;
    private bool powerupUsed;
    private bool isNitroOver = false;


    [Header("Car Speed Variables")]
    [SerializeField] private float speed;
    [SerializeField] private float rotateSpeed;
    [SerializeField] private float accelerationTime;
    [SerializeField] private float deaccelerationTime;
    [SerializeField] private float postmaxspeed;

   /// <summary>
   /// Target acceleration taken from CarStats in Init; currentAcceleration eases toward it in
   /// CarMovement.
   /// </summary>
   public float accelerationRate;
   public float maxSpeed;
   public float currentcarSpeed;
   /// <summary>
   /// Set in Start to maxSpeed + 10 and used only by ActivateNitroBoost.
   /// </summary>
   private float boostedSpeed;
   private float currentAcceleration = 0f;


    [Header("Car Health Variables")]
    [SerializeField] private float maxCarHealth;
    [SerializeField]private float currentCarHealth;
    [SerializeField] private float healthBoost;
    /// <summary>
    /// The default of 100 is replaced by CarStats.maxHealth in Init.
    /// </summary>
    [SerializeField] private float maxHealth =100;
    public float currentHealth;

    [Header("Lane Change Variables")]
    [SerializeField] private float carUpSpeed;
    [SerializeField] private float laneChangeCooldown;
    [SerializeField] private float distancebetweenLane;
    private float raycastCooldown = 0.1f;
    /// <summary>
    /// Index into laneComponent.laneposition of the lane whose y the car steers toward; other AI
    /// cars read it when their ray hits this car.
    /// </summary>
    public int randomNumber;
    /// <summary>
    /// While true, lane steering runs again in Update and through SmoothLaneChange, so the car
    /// closes on the target lane faster.
    /// </summary>
    public bool changelaneai = false;
    private bool ChangelaneFlag = false;
    private GameObject Lane;
    private float raycastCooldownTimer = 0f;

    
    [SerializeField] float laserLength = 50f;

    [Header("Skid Variables")]
    public float skidDuration;
    public float skidTimer = 0f;
    private bool carSkid = false;


    [Header("Timers")]
    public float cooldowTimer=0.5f;
    public float NpcCooldowntimer = 1f;
 


    [Header("AI Behavior Probabilities")]
    public float powerUseProbablity;
    public float LaneswitchProbabilty;
    public float RocketDodgeProbabilty;
    public float BombDodgeProbabilty;
    public float OilDodgeProbabilty;
    public float NpcDodgeProbabilty;
    public float Ai_PlayerDodgeProbabilty;


    [Header("Power-Up Probabilities")]
    public float RocketuseProbabilty;
    public float ShielduseProbabilty;
    public float GreaseuseProbabilty;
    public float NitrouseProbabilty;
    public float BoomuseProbabilty;
    public float ElectricBalluseProbabilty;


    [Header("Nitro Probability Conditions")]
    public int NitroProbabilityCondition1_1;
    public int NitroProbabilityCondition1_2;
    public int NitroProbabilityCondition2_1;
    public int NitroProbabilityCondition2_2;


    [Header("Cached Components")]
    private CarStats carStat;
    private Lane laneComponent;
    private Rigidbody2D rb2d;
    private Transform aiCarCanvasTransform;
    private Transform cachedTransform;  
    private GameObject cachedSparkFX;

    [Header("State Flags")]
    public bool passedFinishline;
    public bool isBoostOn;
    public bool isInvulnerable;
    /// <summary>
    /// Set by AICarDeath after a short delay; CarMovement stops moving the car once it is true.
    /// </summary>
    public bool Dead = false;
    private bool isShieldOn = false;
    private bool hasNitroBoost = false;
    /// <summary>
    /// While true, Update deals shockdamage every frame, so the damage per second grows with frame
    /// rate.
    /// </summary>
    private bool Shock;
    /// <summary>
    /// Set by TakeDamage; lets Update raise a held Shield after a hit.
    /// </summary>
    private bool TookDamage;
    private bool Newpowerupinfront = false;
    private bool SpeedReductioncalled = false;
    private bool playerisnear;
    private bool changingLane = false;
    private bool isColliding = false;



    /// <summary>
    /// Seconds that Booster keeps maxSpeed doubled.
    /// </summary>
    public float nitroDuration; 
    private float timer;
    private float cooldowTimer1;
    private float cooldowTimer2;
    private float raycastcooldowntimer;

    [Header("Miscellaneous Variables")]
    public string AiProfileName;
    public int Rankofcar;
    private int notRandomnuber;
    private int storingrandomnumber;
    public float handlingStrength;
    /// <summary>
    /// Snapshot of maxSpeed taken in Start after Init; boost-off paths restore maxSpeed from it.
    /// </summary>
    float C_Maxspeed;
    public float C_accelerationRate;
    private float shockdamage = 0.1f;
    private bool FrontBoolFlag ;
    private bool BackBoolFlag;
    private LayerMask layerMask;
    /// <summary>
    /// Time since the last visibility toggle; a toggle happens once it passes c_blintDelay.
    /// </summary>
    float blinkDelay;
    public bool blinking;
    /// <summary>
    /// Total time spent blinking so far; blinking ends at c_blinkTotalTime. With 3 s and 0.2 s that
    /// gives roughly fourteen or fifteen toggles.
    /// </summary>
    float blinkTime;
    float c_blinkTotalTime = 3f;
    [SerializeField] float c_blintDelay = 0.2f;
    /// <summary>
    /// True means the sprites are visible in the current blink phase.
    /// </summary>
    bool blinkStage = true;

    void Awake()
    {
        // One spark effect is created here and reused; OnTriggerExit2D hides it.
        cachedSparkFX = Instantiate(sparkFX, Vector3.zero, Quaternion.identity);
        cachedSparkFX.SetActive(false);
        cachedTransform = transform;
        carStat = GetComponent<CarStats>();
        rb2d = GetComponent<Rigidbody2D>();
        // These lookups replace whatever animator and sprite were assigned in the inspector with
        // the ones on this GameObject.
        animator = GetComponent<Animator>();
        AIcarSprite = GetComponent<SpriteRenderer>();
        boxCollider = GetComponent<BoxCollider2D>();
        aiCarCanvas = GetComponentInChildren<AiCarCanvas>();

        // Lanes are found by tag; if none exists laneComponent stays null, and SmoothLaneChange
        // returns early.
        GameObject laneObject = GameObject.FindGameObjectWithTag("Lane");
        if (laneObject != null)
        {
            laneComponent = laneObject.GetComponent<Lane>();
        }
    }
    /// <summary>
    /// Copies tuning from CarStats, so it depends on Awake having cached carStat first.
    /// </summary>
    void Init()
    {
        maxHealth = carStat.maxHealth;
        maxSpeed = carStat.topSpeed;
        deaccelerationTime = carStat.DeacclerationTime;
        accelerationTime = carStat.acclerationTime;
        accelerationRate = carStat.accleration;
        powerUseProbablity = carStat.PowerUseProbability;
    }
   
    void Start()
    {
        Init();   
        // Snapshots taken after Init, so boosts can put the stat values back. Example: topSpeed 20
        // gives C_Maxspeed 20 and boostedSpeed 30.
        C_Maxspeed = maxSpeed;
        C_accelerationRate = accelerationRate;
        currentHealth = maxHealth;

        // Runs once for the life of the car.
        StartCoroutine(CooldownCoroutine());
        boostedSpeed = maxSpeed +10;
        // The car starts steering toward lane randomNumber, which is 0 unless something else set
        // it.
        changelaneai = true;
       

    }
   

    /// <summary>
    /// The order matters: canvas, forward motion and raycasts run first, so the lane and
    /// powerupUsed flags the rays set are acted on later in the same frame.
    /// </summary>
    void Update()
    {
        AiCarCanvasUpdate();
        CarMovement();
        AICarMovement();
        raycastCooldownTimer -= Time.deltaTime;
            // Blinking runs only while alive; once health is zero the body sprite is forced back
            // on so the death animation shows even if a blink left it hidden.
            if (currentHealth > 0)
            {
            BlinkLogic();
            }
            else if (!AIcarSprite.enabled)
            {
                AIcarSprite.enabled = true;
            }
               

        // A held Nitro is fired here as soon as the probability is below the rank's threshold.
        // Example: after the switch below sets it to NitrouseProbabilty 30, a rank-1 car with
        // Condition1_1 of 50 fires next frame.
        if (powerUp != null && powerUp.powerUpName=="Nitro Boost")
        {
            if (Rankofcar == 1)
            {
                if (hasPowerUp && powerUseProbablity < NitroProbabilityCondition1_1)
                {
                    AIPowerUpUse();
                }
            }
            else
            {
                if (hasPowerUp && powerUseProbablity < NitroProbabilityCondition2_1)
                {
                    AIPowerUpUse();
                }
            }
        }
        if (Shock)
        {
            TakeDamage(shockdamage);
        }
       //   Smooth Lane Change.......
        cachedTransform.position = new Vector3(transform.position.x, Mathf.Lerp(cachedTransform.position.y, laneComponent.laneposition[randomNumber].position.y, carUpSpeed * Time.deltaTime));
       
        // The same lerp as the line above, run again, so each active step moves y toward the
        // lane's y by carUpSpeed * deltaTime of the gap. Example: 5 * 0.016 closes 8% of the gap.
        if (changelaneai)
        {
             cachedTransform.position = new Vector3(cachedTransform.position.x, Mathf.Lerp(cachedTransform.position.y, laneComponent.laneposition[randomNumber].position.y, carUpSpeed * Time.deltaTime));
        }
        // Any name not listed leaves the probability unchanged.
        if (hasPowerUp && powerUp != null)
        {
            switch (powerUp.powerUpName)
            {
                case "Rocket Weapon":
                    powerUseProbablity = RocketuseProbabilty;
                    break;
                case "Shield":
                    powerUseProbablity = ShielduseProbabilty;
                    break;
                case "Nitro Boost":
                    powerUseProbablity = NitrouseProbabilty;
                    break;
                case "Grease":
                    powerUseProbablity = GreaseuseProbabilty;
                    break;
                case "ElectricBall":
                    powerUseProbablity = ElectricBalluseProbabilty;
                    break;
                case "Bomb":
                    powerUseProbablity = BoomuseProbabilty;
                    break;
                default:
                    break;
            }
        }
        // A car that has been hit while holding a Shield raises it at once.
        if (TookDamage && powerUp!=null && powerUp.powerUpName == "Shield")
        {
            if (hasPowerUp)
            {
                ActivateShield();
                hasPowerUp = false;
            }

            if (cachedTransform.childCount > 3 && hasPowerUp)
            {
                Destroy(cachedTransform.GetChild(4).gameObject);
            }
        }
        // powerupUsed comes from ray hits. A held power-up is fired and timer reset to 5; either
        // way both flags are cleared, so a hit with nothing held only clears them.
        if (powerupUsed)
        {
            timer -= Time.deltaTime;
            if (hasPowerUp)
            {
                timer = 5;
                AIPowerUpUse();
            }
            hasPowerUp = false;
            powerupUsed = false;
        }
        if (healthBar != null && healthBar.gameObject != null)
        {
            // Fill is the health fraction. Example: 40 / 100 gives 0.4.
            healthBar.fillAmount = currentHealth / maxHealth;
        }
        else if (healthBar != null)
        {
            healthBar.enabled = false;
        }
    }
    /// <summary>
    /// While blinking, flips visibility every c_blintDelay for c_blinkTotalTime seconds, with the
    /// collider off and damage ignored. Afterwards it restores everything, and the other branch
    /// re-shows sprites left hidden.
    /// </summary>
    private void BlinkLogic()
    {
        if (blinking)
        {
            blinkTime += Time.deltaTime;

            if (blinkTime < c_blinkTotalTime)
            {
                blinkDelay += Time.deltaTime;

                if (blinkDelay > c_blintDelay)
                {
                    //flip blink stage
                    blinkStage = !blinkStage;
                    // The collider goes off at the first toggle, not when blinking is set, so for
                    // the first delay the car can still collide.
                    boxCollider.enabled = false;

                    //Flag car as invulnerable
                    isInvulnerable = true;

                    //Toggle sprites
                    if (AIcarSprite != null && frontTyre != null && backTyre != null)
                    {
                        AIcarSprite.enabled = blinkStage;
                        frontTyre.enabled = blinkStage;
                        backTyre.enabled = blinkStage;
                        if (carShadow != null)  // Check if carShaodw is assignes since N cars most likely wont have a car shadow
                        {
                            carShadow.enabled = blinkStage;
                        }
                    }
                    //Reset Delay Counter
                    blinkDelay = 0;
                }
            }
            else
            {
                // blinkStage may end up false here; the not-blinking branch then turns the sprites
                // back on next frame.
                isInvulnerable = false;
                boxCollider.enabled = true;
                blinking = false;
                blinkTime = 0;
            }
        }
        else
        {
            if (!blinkStage)
            {
                AIcarSprite.enabled = true;
                frontTyre.enabled = true;
                backTyre.enabled = true;
                if (carShadow != null)  // Check if carShaodw is assignes since N cars most likely wont have a car shadow
                {
                    carShadow.enabled = true;
                }
                boxCollider.enabled = true;
            }
        }

    }

    /// <summary>
    /// Shows the held power-up's icon above the car; while powerUp is null the icon keeps its last
    /// state.
    /// </summary>
    private void AiCarCanvasUpdate()
    {
        if (aiCarCanvas == null || powerUp == null)
            return;

        if (!hasPowerUp)
        {
            aiCarCanvas.img_Powerup.enabled = false;
            aiCarCanvas.img_Powerup.sprite = null;
        }
        else
        {
            aiCarCanvas.img_Powerup.enabled = true;
            aiCarCanvas.img_Powerup.sprite = powerUp.powerUpIcon;
        }
    }
   
    public void CarMovement()
    {

        if (gameObject != null)
        {
            if (!Dead)
            {
                if (carSmoke != null)
                {
                    carSmoke.SetActive(true);
                }
                // Acceleration eases toward accelerationRate, speed grows by it and is clamped to
                // [0, maxSpeed]. Example: rate 10, accelerationTime 2, dt 0.02 gives 0.4
                // acceleration and speed 0.008 on the first frame.
                currentAcceleration = Mathf.Lerp(currentAcceleration, accelerationRate, Time.deltaTime * accelerationTime);
                currentcarSpeed += currentAcceleration * Time.deltaTime;
                currentcarSpeed = Mathf.Clamp(currentcarSpeed, 0f, maxSpeed);
                cachedTransform.Translate(currentcarSpeed * Time.deltaTime * Vector3.right);
                // Wheels turn by the speed value in degrees each frame, so their spin depends on
                // frame rate.
                frontWheel.transform.Rotate(Vector3.back * currentcarSpeed);
                backWheel.transform.Rotate(Vector3.back * currentcarSpeed);
            }
            else
            {
                currentcarSpeed = 0;
            }
        }
    }

    private void AICarMovement()
    {
        // Rays start 1.3 units ahead on x. The forward ray uses the full length and the up and
        // down rays a half and a quarter: 50, 25 and 12.5 at the default.
        Vector2 startPosition = cachedTransform.position + new Vector3(1.3f, 0f);

        PerformRaycast(startPosition, Vector2.right, laserLength);
        PerformRaycast(startPosition, Vector2.up, laserLength * 0.5f);
        PerformRaycast(startPosition, Vector2.down, laserLength * 0.25f);

        // HandleSkid runs once per frame until the skid timer expires or the car leaves the
        // grease.
        if (carSkid)
        {
            HandleSkid();
        }

        if (changelaneai)
        {
            SmoothLaneChange();
        }
    }

    private void PerformRaycast(Vector2 startPosition, Vector2 direction, float distance)
    {
        // Physics2D.Raycast reports only the nearest collider, so an object behind another is not
        // seen.
        RaycastHit2D hit = Physics2D.Raycast(startPosition, direction, distance);

        if (hit.collider != null)
        {
           string objectTag = hit.collider.tag;
           HandleRaycastHit(objectTag, hit.collider);
        }
    }

    /// <summary>
    /// NPC and RoadBlock hits try a probability-gated lane switch. NPC, PowerUp, Ai and Player hits
    /// set powerupUsed, which Update acts on later in the same frame. Ai and Player hits also store
    /// the other car's lane in notRandomnuber.
    /// </summary>
    private void HandleRaycastHit(string tag, Collider2D collider)
    {
        switch (tag)
        {
            case "NPC":
                ChangeLaneInvoke();
                powerupUsed = true;
                break;
            case "RoadBlock":
                ChangeLaneInvoke();
                break;
            case "PowerUp":
                powerupUsed = true;
                break;
            case "Ai":
                ChangeLaneInvokeAi_Player();
                powerupUsed = true; 
                if (collider.TryGetComponent<AICar>(out AICar carai))
                {
                    notRandomnuber = carai.randomNumber;
                }
                break;
            case "Player":
                ChangeLaneInvokeAi_Player();
                if (collider.TryGetComponent<PlayerCar>(out PlayerCar player))
                {
                    notRandomnuber = player.carlane;
                }
                powerupUsed = true;
                break;

            default:
                break;
        }
    }

    private void SmoothLaneChange()
    {
        // Guards against a missing lane object or a lane index past the array end.
        if (laneComponent == null || randomNumber >= laneComponent.laneposition.Length)
            return;

        Vector3 targetPosition = laneComponent.laneposition[randomNumber].position;
        // Only y moves, by the carUpSpeed * deltaTime fraction of the gap; x and z are kept.
        cachedTransform.position = new Vector3(
            transform.position.x,
            Mathf.Lerp(cachedTransform.position.y, targetPosition.y, carUpSpeed * Time.deltaTime),
            cachedTransform.position.z
        );
    }

    private void HandleSkid()
    {
        // Although it is called from Update, the timer advances by the fixed step each frame.
        // Example: skidDuration 1 with fixedDeltaTime 0.02 lasts 50 frames.
        skidTimer += Time.fixedDeltaTime;
        Vector2 skidForce = cachedTransform.up * 10f; // Adjust skid force
        rb2d.AddForce(skidForce, ForceMode2D.Force);
        rb2d.angularDamping = 10f;
        // This small drop, 0.04 per frame at a 0.02 step, works against CarMovement's acceleration
        // in the same frame.
        currentcarSpeed -= 2f * Time.fixedDeltaTime; // Simulate skid deceleration
        
        if (skidTimer >= skidDuration)
        {
            StopSkid();
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        ContactPoint2D contactPoint=collision.GetContact(0);
        // Rockets cost 10 health and play the hit animation and sound without stopping the car.
        // RoadBlocks stop the car, cost 10 and start a blink. Enemy contact stops the car, tries a
        // lane change and blinks without damage. NPCs and any other tag cost 8, stop the car and
        // blink.
        switch (collision.gameObject.tag)
        {
            case "Rocket":
                TakeDamage(10f);
                animator.SetTrigger("RocektHit");
                audioSource.clip = hitaudio;
                audioSource.Play();
                break;
            case "RoadBlock":
                isColliding= true;
                currentcarSpeed = 0;
                TakeDamage(10f);
                blinking = true;
                break;
            case "Enemy":
                ChangeLaneInvoke();
                currentcarSpeed = 0;
                blinking = true;
                break;
            case "NPC":
                currentcarSpeed = 0;

                TakeDamage(8f);
                blinking = true;
                break;
            default:
                TakeDamage(8f);
                currentcarSpeed = 0;
                blinking = true;
                break;
        }
    }
    /// <summary>
    /// While the shield has made this car's collider a trigger, contacts arrive here instead of in
    /// OnCollisionEnter2D.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("ElectricBall"))
        {
            DisplayShockEffect();
        }
        if (collision.CompareTag("RoadBlock"))
        {
            currentcarSpeed = 0;
        }
        if (collision.CompareTag("Grease"))
        {
           
            if (!carSkid)
            {
                StartSkid();
            }
        }
        if (collision.CompareTag("Player"))
        {
            // Touching the player makes this car take the player's lane index as its target.
            randomNumber = collision.GetComponent<PlayerCar>().carlane;
        }

        if (collision.CompareTag("Rocket"))
        {
            // Random.Range with ints excludes the upper bound, so the new lane is one below, the
            // same or one above, then clamped. Example: lane 0 gives -1, 0 or 1, clamped to 0, 0
            // or 1.
            randomNumber = Mathf.Clamp(Random.Range(randomNumber - 1, randomNumber + 2), 0, laneComponent.laneposition.Length - 1);
        }
        if (collision.CompareTag("Bomb"))
        {
            randomNumber = Mathf.Clamp(Random.Range(randomNumber - 1, randomNumber + 2), 0, laneComponent.laneposition.Length - 1);
        }
       
    }
    
    /// <summary>
    /// Leaving any trigger clears isColliding and hides the sparks; leaving grease ends a skid
    /// early.
    /// </summary>
    private void OnTriggerExit2D(Collider2D collision)
    {
        isColliding= false;
        cachedSparkFX.SetActive(false);
        if (collision.CompareTag("Grease") && carSkid)
        {
            StopSkid();
            
        }
    }
    private void StartSkid()
    {
        carSkid = true;
        skidTimer = 0f;
    }

    private void StopSkid()
    {
        carSkid = false;
        skidTimer = 0f;
    }
    public void DisplayShockEffect()
    {
        Shock = true;
        shockEffect.SetActive(true);
    }
    public void HideShockEffect()
    {
        Shock = false;
        shockEffect.SetActive(false);
    }
    public void TakeDamage(float damage)
    {
 
        // Hits are ignored while blinking or shielded. Example: 15 health minus a rocket's 10
        // leaves 5; the next rocket clamps to 0 and calls Die.
        if (!isInvulnerable)
        {
           TookDamage = true;
            currentHealth -= damage;
            currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);

            if (currentHealth <= 0)
            {
               Die();
            }
        }
    }
    void Die()
    {
        animator.SetTrigger("Death");
        StartCoroutine(AICarDeath());
    }

  

    /// <summary>
    /// The 0.1 s wait lets the Death trigger fire before every BoxCollider2D in the car and its
    /// children, and then this component's Update, are switched off.
    /// </summary>
    IEnumerator AICarDeath()
    {
        yield return new WaitForSeconds(0.1f);
        Dead = true;
        BoxCollider2D[] carColliders = GetComponentsInChildren<BoxCollider2D>();
            foreach (BoxCollider2D car in carColliders)
            {
                car.enabled = false;
            }
        enabled = false;
    }

   
    public void CarBoost()
    {
        StartCoroutine(Booster());
    }

    /// <summary>
    /// Doubles maxSpeed for nitroDuration seconds, then sets it back to C_Maxspeed instead of
    /// halving it. Example: 20 becomes 40, then 20 again.
    /// </summary>
    IEnumerator Booster()
    {
        BoostOn();
        yield return new WaitForSeconds(nitroDuration);
        BoostOff();
    }
    void BoostOn()
    {
        hasNitroBoost = true;
        hasPowerUp = true;
        nitroPrefab.SetActive(true);
        maxSpeed *= 2;
        frontWheel.transform.Rotate(maxSpeed * rotateSpeed * Vector3.back);
        backWheel.transform.Rotate(maxSpeed * rotateSpeed * Vector3.back);
    }
    void BoostOff()
    {
        hasNitroBoost = false;
        hasPowerUp = false;
        nitroPrefab.SetActive(false);
        maxSpeed = C_Maxspeed;
        frontWheel.transform.Rotate(maxSpeed * rotateSpeed * Vector3.back);
        backWheel.transform.Rotate(maxSpeed * rotateSpeed * Vector3.back);
    }
    /// <summary>
    /// If a power-up is held, waits 5 seconds and then ends the boost.
    /// </summary>
    IEnumerator NitroBoost()
    {
        if (hasPowerUp)
        {
            yield return new WaitForSeconds(5);
            isNitroOver = true;
            if (isNitroOver)
            {
                DeactivateNitroBoost();
            }
        }
    }

    private void ActivateNitroBoost()
    {
        hasNitroBoost = true;

        // Boosts only when isBoostOn is already true; otherwise the base top speed is restored.
        if (isBoostOn && hasNitroBoost)
        {
            maxSpeed = boostedSpeed;
            nitroPrefab.SetActive(true);
            frontWheel.transform.Rotate(Vector3.back * rotateSpeed  * boostedSpeed);
            backWheel.transform.Rotate(Vector3.back * rotateSpeed * boostedSpeed);

        }
        else
        {
            maxSpeed = C_Maxspeed;
        }
    }
    private void DeactivateNitroBoost()
    {
        hasNitroBoost = false;
       
        maxSpeed -= deaccelerationTime *Time.deltaTime * 0.1f;
        cachedTransform.Translate(Vector3.right * postmaxspeed * Time.deltaTime);
        // After the one-off nudge forward, the top speed ends at postmaxspeed, not at C_Maxspeed.
        maxSpeed = postmaxspeed;
        nitroPrefab.SetActive(false);
        isBoostOn = false;
        hasPowerUp = false;
    }
    /// <summary>
    /// Runs once from Start: after laneChangeCooldown it clears ChangelaneFlag, and after a second
    /// wait it re-enables changelaneai if the flag is set.
    /// </summary>
    IEnumerator CooldownCoroutine()
    {

        yield return new WaitForSeconds(laneChangeCooldown *1f);
        ChangelaneFlag = false;
        yield return new WaitForSeconds(laneChangeCooldown);

        if (ChangelaneFlag)
        {
            changelaneai = true;
           
        }


    }
    public void ChangeLaneInvoke()    
    {
        Debug.Log("ChangeLaneInvoke called."); // Debug message

        // Random.Range(0, 100) gives 0 to 99 and the test is <=, so a probability of 30 passes on
        // 31 of 100 rolls. The cooldown only counts down on passing rolls, by one frame's delta
        // each time.
        if (Random.Range(0, 100) <= LaneswitchProbabilty )
        {
                     
            if (cooldowTimer <= 0)
            {
                // Any lane can be picked, the current one included.
                randomNumber = Random.Range(0, laneComponent.laneposition.Length);
                changelaneai = true;
                cooldowTimer = NpcCooldowntimer;
                Debug.Log($"Changing lane to {randomNumber}");
            }
            else
            {
                cooldowTimer -= Time.deltaTime;
            }
        }
        else
        {
                Debug.Log("Lane change skipped due to probability.");
            
        }
    }
    void ChangeLaneInvokeNpc()
    {
        if (Random.Range(0, 100) <= NpcDodgeProbabilty)
        {
           
            // The timer counts up by the fixed step on each passing roll and must exceed half of
            // NpcCooldowntimer. Example: 1 s at a 0.02 step takes 26 qualifying calls.
            if (cooldowTimer1 > NpcCooldowntimer * 0.5f)
            {
               
                    // Picks one of four lane indices (0 to 3); clearing changelaneai leaves only
                    // Update's unconditional lerp to steer.
                    randomNumber = Random.Range(0, 4);
                    changelaneai = false;
                    cooldowTimer1 = 0f;
                
            }
            else
            {
                cooldowTimer1 += Time.fixedDeltaTime;
            }
        }
    }
    void ChangeLaneInvokeAi_Player()
    {
        if (Random.Range(0, 100) <= Ai_PlayerDodgeProbabilty)
        {
            
            // The same count-up gate as ChangeLaneInvokeNpc, with a separate timer, so ray hits on
            // cars and hits on NPCs cool down independently.
            if (cooldowTimer2 > NpcCooldowntimer * 0.5f)
            {
                    randomNumber = Random.Range(0, 4);
                    changelaneai = false;       
                    cooldowTimer2 = 0;
            }
            else
            {
                cooldowTimer2 += Time.fixedDeltaTime;
            }
            
        }
    }

   public void HealthBoost()
    {
        // Does nothing at full health; otherwise adds healthBoost and clamps. Example: 90 + 20
        // gives 100.
        if (!Mathf.Approximately(currentHealth, maxHealth))
        {
            healthVFX.SetActive(true);
            currentHealth += healthBoost;
            currentHealth = Mathf.Clamp(currentHealth, 0, maxHealth);
        }
    }

    /// <summary>
    /// Two seconds after a rocket is fired, destroys the car's fifth child.
    /// </summary>
    IEnumerator AiRocketPowerUpDamage()
    {
        yield return new WaitForSeconds(2f);
        Destroy(gameObject.transform.GetChild(4).gameObject);
    }

    public void ShootRocket() 
    {
      // Spawns at the front muzzle facing the car's rotation; hasPowerUp is cleared by the caller.
      Instantiate(rocketPrefab, frontshootingPoint.position, cachedTransform.rotation);
     
    }

    

    /// <summary>
    /// Five seconds of invulnerability; making the collider a trigger turns physical hits into
    /// trigger events.
    /// </summary>
    public void ActivateShield()
    {
        hasPowerUp = true;
        isShieldOn = true;
        isInvulnerable = true;
        shieldPrefab.SetActive(true);
        boxCollider.isTrigger = true;
       StartCoroutine(ShieldTimer());
    }
    /// <summary>
    /// The code before the first yield runs during StartCoroutine, so hasPowerUp is cleared before
    /// ActivateShield returns.
    /// </summary>
    IEnumerator ShieldTimer() 
    {
        hasPowerUp = false;
        yield return new WaitForSeconds(5);
        isShieldOn = false;
        isInvulnerable = false;
        shieldPrefab.SetActive(false);
        boxCollider.isTrigger = false;
        
    }

    IEnumerator ShieldOn()
    {
        yield return new WaitForSeconds(5);
        ShieldOFF();
    }
    /// <summary>
    /// Unlike ShieldTimer, this leaves the collider's isTrigger setting unchanged.
    /// </summary>
    void ShieldOFF()
    {
        isShieldOn = false;
        isInvulnerable = false;
        shieldPrefab.SetActive(false);
        hasPowerUp = false;
    }
    public void DropElectricBall()  
    {
         hasPowerUp = false;
        // Dropped items spawn at the rear point, behind the car.
        Instantiate(electricBallPrefab, backshootingPoint.position, cachedTransform.rotation);
       
    }
    public void SpillGrease() 
    {
        hasPowerUp = false;
        Debug.Log("Call Happened.........................");
        Instantiate(greaseSpill, backshootingPoint.position, cachedTransform.rotation);
           

    }
    public void DropBomb() 
    {
        hasPowerUp = false;
       
        Instantiate(bombPrefab, backshootingPoint.position, cachedTransform.rotation);
             

    }
    /// <summary>
    /// Fires the held power-up by name; a name not listed does nothing. The Rocket case leaves
    /// hasPowerUp set for the caller to clear.
    /// </summary>
    public void AIPowerUpUse()
    {
        if (powerUp != null)
        {
            switch (powerUp.powerUpName)
            {
                case "Rocket Weapon":
                    ShootRocket();
                    StartCoroutine(AiRocketPowerUpDamage());
                    break;
                case "Shield":
                    ActivateShield();
                    hasPowerUp = false;
                    if (gameObject.transform.GetChild(4).gameObject != null)
                    {

                        Destroy(gameObject.transform.GetChild(4).gameObject);
                    }
                    break;
                case "Nitro Boost":
                    // BoostOn runs synchronously inside CarBoost and sets hasPowerUp true, so the
                    // assignment after it is what leaves the flag cleared.
                    CarBoost();
                    hasPowerUp = false;
                    if (gameObject.transform.GetChild(4).gameObject != null)
                    {

                        Destroy(gameObject.transform.GetChild(4).gameObject);
                    }
                    break;
                case "Grease":
                    SpillGrease();
                    hasPowerUp = false;
                    break;
                case "ElectricBall":
                    DropElectricBall();
                    hasPowerUp = false;
                    break;
                case "Bomb":
                    DropBomb();
                    hasPowerUp = false;
                    break;
            }
            BackBoolFlag = false;
        }
    }

    /// <summary>
    /// Turns the animator off, then flips body and tyre visibility; the shadow is not touched.
    /// </summary>
    public void BlinkEffect()
    {
            animator.enabled = false;
        AIcarSprite.enabled = !AIcarSprite.enabled;
            frontTyre.enabled = !frontTyre.enabled;
            backTyre.enabled =! backTyre.enabled;
    }
    public void EnableAICarSprites()
    {
        // Cancels any Invoke-scheduled BlinkEffect by name, then restores the animator and shows
        // all three sprites.
        CancelInvoke("BlinkEffect");
        animator.enabled = true;
        AIcarSprite.enabled = true;
        frontTyre.enabled = true;
        backTyre.enabled = true;
    }
}
