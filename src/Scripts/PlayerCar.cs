/*
 * Drives one networked player car in a side-scrolling lane race: it moves the car forward and
 * between four lanes, tracks health and damage, runs a nitro boost, handles power-ups, and plays
 * effects and sounds. Start calls Init to copy the car's stats from SpawnManager, then derives the
 * speed limits that the nitro, collision and audio-pitch code share. Each frame, the owner's
 * Update lazily finds UI objects, applies shock damage, reads input and eases MaxSpeed back down
 * after nitro, while FixedUpdate moves CurrentCarSpeed toward MaxSpeed during a boost. Collisions
 * are handled only on the server. Power-up use, nitro and audio go through server and client RPCs.
 */
using System.Collections;
using System.Collections.Generic;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// RequireComponent makes Unity add CarStats whenever PlayerCar is added, so the GetComponent call
/// in Init always finds one.
/// </summary>
[RequireComponent(typeof(CarStats))]
public class PlayerCar : NetworkBehaviour
{
    #region Variables
    /// <summary>
    /// Filled in Init from SpawnManager's stat entry for carName, and read again in Start for the
    /// nitro percentage.
    /// </summary>
    CarStats carstat;
    public CarName carName;
    public CarClass carClass;
    [Header("Speed Variables")]
    //Speed variables
    float _currentCarSpeed;
    /// <summary>
    /// Holds MaxSpeed as it was at the end of Start; the shown code never reads it back.
    /// </summary>
    float _cachePlayerMaxSpeed;
    float _maxSpeed;
    float _boostedSpeed;
    float _carUpSpeed;
    float _accelerationTime;
    float _deaccelerationTime;
    /// <summary>
    /// The speed MaxSpeed returns to once a nitro boost has worn off; Update lowers MaxSpeed toward
    /// this value while isNitroOver is set.
    /// </summary>
    float _postMaxSpeed;
    float _damageTime;
    float _nitroDuration;
    float _accelerationRate;
    /// <summary>
    /// Copy of AccelerationRate taken in Start, before any boost changes it.
    /// </summary>
    float _cAccelerationRate;
    float _handlingStrength;
    float _currentAcceleration;
    /// <summary>
    /// Seconds of cooldown, exposed through NitroCooldown; the shown code never reads it.
    /// </summary>
    private float _nitroCooldown = 3f;
    private bool _canUseNitro = true;

    public float CurrentCarSpeed
    {
        get { return _currentCarSpeed; }
        set { _currentCarSpeed = value; }
    }
    public float CachePlayerMaxSpeed
    {
        get { return _cachePlayerMaxSpeed; }
        set { _cachePlayerMaxSpeed = value; }
    } 
    public float MaxSpeed
    {
        get { return _maxSpeed; }
        set { _maxSpeed = value; }
    } 
    public float BoostedSpeed
    {
        get { return _boostedSpeed; }
        set { _boostedSpeed = value; }
    } 
    public float CarUpSpeed
    {
        get { return _carUpSpeed; }
        set { _carUpSpeed = value; }
    }
    public float AccelerationTime
    {
        get { return _accelerationTime; }
        set { _accelerationTime = value; }
    }
    public float DeaccelerationTime
    {
        get { return _deaccelerationTime; }
        set { _deaccelerationTime = value; }
    }
    public float PostMaxSpeed
    {
        get { return _postMaxSpeed; }
        set { _postMaxSpeed = value; }
    }
    public float DamageTime
    {
        get { return _damageTime; }
        set { _damageTime = value; }
    }
    public float NitroDuration
    {
        get { return _nitroDuration; }
        set { _nitroDuration = value; }
    }
    public float AccelerationRate
    {
        get { return _accelerationRate; }
        set { _accelerationRate = value; }
    }
    public float CAccelerationRate
    {
        get { return _cAccelerationRate; }
        set { _cAccelerationRate = value; }
    }
    public float NitroCooldown
    {
        get { return _nitroCooldown; }
        set { _nitroCooldown = value; }
    }
    public bool CanUseNitro
    {
        get { return _canUseNitro; }
        set { _canUseNitro = value; }
    }
    public float HandlingStrength
    {
        get { return _handlingStrength; }
        set { _handlingStrength = value; }
    }
    public float CurrentAcceleration
    { 
        get { return _currentAcceleration; }
        set { _currentAcceleration = value; }
    }

    //car health variables
    [Header("Health Variables")]
    [SerializeField] private float maxCarHealth;
    /// <summary>
    /// Public so other scripts can read it. TakeDamage and HealthBoost always clamp it to the range
    /// 0 to maxCarHealth.
    /// </summary>
    [SerializeField] public float currentCarHealth;
    [SerializeField] private float healthBoost;
    [SerializeField] private GameObject healthBar;
    [SerializeField] private SpriteRenderer carSprite;
    [SerializeField] private GameObject healthVFX;
    [SerializeField] private float blinkinterval;
    /// <summary>
    /// Set on an NPC hit and cleared by Speedreducer or by OnCollisionExit2D; nothing in the shown
    /// code branches on it.
    /// </summary>
    private bool isColliding = false;
    /// <summary>
    /// Applied in every Update frame while Shock is true, so the damage per second grows with the
    /// frame rate.
    /// </summary>
    float shockdamage = 0.1f;

    //wheels Variables
    [Header("Wheels")]
    [SerializeField] private float rotateSpeed;
    [SerializeField] GameObject frontWheel;
    [SerializeField] GameObject backWheel;
    [SerializeField] SpriteRenderer frontTyre;
    [SerializeField] SpriteRenderer backTyre;
    [SerializeField] SpriteRenderer carShadow;

    //Pickup Variable
    [Header("Pickup")]
    [SerializeField] private GameObject powerupHolder;
    public bool hasPowerUp = false;
    /// <summary>
    /// Declared here but never assigned in the shown code.
    /// </summary>
    PowerUp currentPowerUp;
    [SerializeField]
    bool isBoostOn;
    /// <summary>
    /// Declared here but never assigned in the shown code.
    /// </summary>
    bool hasNitroBoost;
    /// <summary>
    /// Set when the full-speed part of NitroBoost ends; while it is true, Update lowers MaxSpeed
    /// and FixedUpdate keeps pulling CurrentCarSpeed down toward it.
    /// </summary>
    bool isNitroOver;

    //Weapon Variables
    [Header("Weapons")]
    [SerializeField] private Transform frontshootingPoint;
    [SerializeField] private Transform backshootingPoint;
    [SerializeField] GameObject rocketPrefab;
    [SerializeField] GameObject shieldPrefab;
    [SerializeField] GameObject nitroPrefab;
    [SerializeField] GameObject electricBallPrefab;
    [SerializeField] GameObject shockEffect;
    [SerializeField] GameObject greaseSpill;
    [SerializeField] GameObject bombPrefab;
    [SerializeField] GameObject sparkFX;
    [SerializeField] GameObject boomFX;
    /// <summary>
    /// Inactive copy of sparkFX made in Awake. BulletHit and OnCollisionExit2D work on the sparkFX
    /// field itself, not on this copy.
    /// </summary>
    private GameObject cachedSparkFX;

    //Touch Input Buttons
    [Header("Touch Input")]
    [SerializeField] GameObject UpBtn;
    /// <summary>
    /// Latch for lane changes: pressing up only changes lane while this is true, and releasing the
    /// key or button sets it again, so holding up moves the car one lane only.
    /// </summary>
    bool isCarUp;
    [SerializeField] GameObject DownBtn;
    bool isCarDown;
    public bool isGameOver;
    public bool hasLaneChanged;

    //Variables Used From Elsewhere
    [Header("Extra Variables")]
    public GameObject carSmoke;
    GameObject Lane;
    public bool isShieldOn;
    public bool isInvulnerable;
    public bool levelEndStarted;
    Rigidbody2D rb2d;
    [SerializeField]
    public int carlane;
    Countdown countdown;

    //Car Selection
    [Header("Car Selection")]
    int selectedOption;
    /// <summary>
    /// Child at index 6 of this transform, which the code treats as the pickup box holding the
    /// current power-up.
    /// </summary>
    Transform pickupBox;

    [Header("Game Manager")]
    public GameManager gameManager;
    Animator carAnimator;

    /// <summary>
    /// Built in Awake from the inspector clips; PlayAudioClipClientRpc looks up keys in it.
    /// </summary>
    private Dictionary<string, AudioClip> audioClipDictionary;
    [SerializeField]
    [Range(0.7f, 1.6f)]
    float MinPitch = 0.7f;
    [SerializeField]
    [Range(0.701f, 1.6f)]
    float MaxPitch = 1.2f;

    [Header("Audio Variables")]
    public AudioClip deathAudio;
    public AudioClip carIdleAudio;
    public AudioClip carMovingAudio;
    public AudioClip obsCrashSFX;
    public AudioClip npcCrashSFX;
    public AudioClip bulletSFX;
    AudioSource audioSource;
    /// <summary>
    /// Percentage that slows the sideways lerp toward the target lane in AutoCarMovement; nothing
    /// in the shown code assigns it.
    /// </summary>
    float SideFriction;
    bool Shock;

    public float damageAmount;
    /// <summary>
    /// Set in Start to half of MaxSpeed and used by Speedreducer during an NPC slowdown.
    /// </summary>
    float speedReducer;
    BoxCollider2D boxCollider;

    public int powerupCounter;

    //VFX Variable;
    [SerializeField]
    GameObject powerPickupEffect;
    [SerializeField]
    GameObject damageEffect;
    [SerializeField]
    GameObject dpsEffect;
    [SerializeField]
    bool isVFXPlaying;

    /// <summary>
    /// The starting top speed, recorded after Init; NitroBoost doubles this value rather than the
    /// current MaxSpeed, so repeated boosts never stack.
    /// </summary>
    float baseMaxSpeed;
    float baseAccelerationRate;
    int boostCount;
    [Header("Network Variables")]
    NetworkVariable<float> networkSpeed = new NetworkVariable<float>(0f, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    NetworkVariable<int> networkLane = new NetworkVariable<int>(0, NetworkVariableReadPermission.Everyone, NetworkVariableWritePermission.Server);
    [SerializeField] Image powerupHolderImage;
    [SerializeField] Sprite nitroPowerUpSprite;

    /// <summary>
    /// Total length, in seconds, of the blinking invulnerability that starts after a hit.
    /// </summary>
    private float c_blinkTotalTime = 3f;
    [SerializeField]
    private float c_blintDelay = 0.2f;
    private float blinkDelay;
    /// <summary>
    /// True means the car's sprites are visible. BlinkLogic uses a false value, left over after
    /// blinking ends, as its cue to restore the sprites.
    /// </summary>
    private bool blinkStage = true;
    public bool blinking = false;

    /// <summary>
    /// Seconds spent blinking so far, reset once c_blinkTotalTime is reached.
    /// </summary>
    float blinkTime = 0f;
    /// <summary>
    /// Accumulated only when Speedreducer is called, not every frame.
    /// </summary>
    float timer = 0f;
    #endregion

    private void Awake()
    {
        // The spark copy and the audio dictionary are made in Awake so they exist before Start or
        // any RPC can use them.
        cachedSparkFX = Instantiate(sparkFX, Vector3.zero, Quaternion.identity);
        cachedSparkFX.SetActive(false);
        audioClipDictionary = new Dictionary<string, AudioClip>
        {
            { "death", deathAudio },
            { "idle", carIdleAudio },
            { "moving", carMovingAudio },
            { "obsCrash", obsCrashSFX },
            { "npcCrash", npcCrashSFX },
            { "bullet", bulletSFX }
        };
    }

    /// <summary>
    /// Copies every field of the Carstat entry for carName into the CarStats component, then into
    /// this car's health, speed and acceleration fields. Start must run it first, since later steps
    /// read MaxSpeed and carstat.nitro.
    /// </summary>
    private void Init()
    {
        carstat = GetComponent<CarStats>();
        Carstat stat = SpawnManager.Instance.GetCarStat(carName);
        carstat.maxHealth = stat.maxHealth;
        carstat.topSpeed = stat.topSpeed;
        carstat.accleration = stat.accleration;
        carstat.acclerationTime = stat.acclerationTime;
        carstat.DeacclerationTime = stat.DeacclerationTime;
        carstat.handling = stat.handling;
        carstat.nitro = stat.nitro;
        carstat.ObstacleDodgeProbability = stat.ObstacleDodgeProbability;
        carstat.PowerUseProbability = stat.PowerUseProbability;

        maxCarHealth = carstat.maxHealth;
        MaxSpeed = carstat.topSpeed;
        AccelerationRate = carstat.accleration;
        AccelerationTime = carstat.acclerationTime;
        DeaccelerationTime = carstat.DeacclerationTime;
    }

    void Start()
    {
        Init();
        PostMaxSpeed = MaxSpeed;
        // Adds the nitro percentage to the top speed; for example, a MaxSpeed of 20 with nitro 25
        // gives 20 + 20 * 25 / 100 = 25.
        BoostedSpeed = MaxSpeed + (MaxSpeed * carstat.nitro / 100);

        // Both latches begin open, so the first up or down press changes lane.
        isCarDown = true;
        isCarUp = true;

        Lane = GameObject.FindWithTag("Lane");
        // Falls back to option 0 when no selection has been saved in PlayerPrefs yet.
        if (!PlayerPrefs.HasKey("selectedOption"))
        {
            selectedOption = 0;
        }
        else
        {
            Load();
        }
        currentCarHealth = maxCarHealth;
        
        carAnimator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        carSprite = GetComponent<SpriteRenderer>();
        rb2d = GetComponent<Rigidbody2D>();
        boxCollider = GetComponent<BoxCollider2D>();
        // For example, a MaxSpeed of 20 gives a speedReducer of 10.
        speedReducer = MaxSpeed / 2;
        CachePlayerMaxSpeed = MaxSpeed;
        CAccelerationRate = AccelerationRate;
        countdown = FindAnyObjectByType<Countdown>();
        // Points the main camera's CameraFollow at this car. This needs an object tagged
        // MainCamera that carries a CameraFollow component.
        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraFollow>().followTransform = gameObject;

        
        CarPitchSetter();

        baseMaxSpeed = MaxSpeed;
        baseAccelerationRate = AccelerationRate;
    }

    /// <summary>
    /// Sets the engine pitch ceiling by car class, with faster classes getting a higher pitch at
    /// top speed. Any class not listed keeps the serialized MaxPitch.
    /// </summary>
    private void CarPitchSetter()
    {
        switch (carClass)
        {
            case CarClass.F:
                MaxPitch = 1.2f;
                break;

            case CarClass.C:
                MaxPitch = 1.3f;
                break;

            case CarClass.B:
                MaxPitch = 1.45f;
                break;

            case CarClass.A:
                MaxPitch = 1.55f;
                break;

            case CarClass.S:
                MaxPitch = 1.6f;
                break;
        }
    }

    /// <summary>
    /// Turns on the sparkFX object itself and the bullet sound, and BulletHitCor turns the sparks
    /// off again after one second.
    /// </summary>
    public void BulletHit()
    {
        sparkFX.SetActive(true);
        audioSource.PlayOneShot(bulletSFX);
        StartCoroutine(BulletHitCor());
    }
    /// <summary>
    /// Shows the explosion effect for one second through RocketHitCor.
    /// </summary>
    public void RocketHit()
    {
        boomFX.SetActive(true);
        StartCoroutine(RocketHitCor());
    }
    IEnumerator RocketHitCor()
    {
        yield return new WaitForSeconds(1f);
        boomFX.SetActive(false);

    }
    IEnumerator BulletHitCor()
    {
        yield return new WaitForSeconds(1f);
        sparkFX.SetActive(false);
    }

    /// <summary>
    /// Runs the post-hit invulnerability window. While blinking, every c_blintDelay seconds it
    /// flips the car, tyre and shadow sprites and keeps the collider a trigger with shield and
    /// invulnerability on. After c_blinkTotalTime it clears those flags and re-enables the
    /// collider. On later frames, if the last flip left the sprites hidden, the non-blinking branch
    /// shows them again.
    /// </summary>
    private void BlinkLogic()
    {
        if (blinking)
        {
            blinkTime = blinkTime + Time.deltaTime;
            if(blinkTime< c_blinkTotalTime)
            {
                blinkDelay = blinkDelay + Time.deltaTime;
                if (blinkDelay > c_blintDelay)
                {
                    blinkStage = (!blinkStage);
                    boxCollider.isTrigger = true;
                    isInvulnerable=true;
                    isShieldOn = true;

                    // Sprites are flipped only when the car and both tyres exist; a missing shadow
                    // is allowed.
                    if (carSprite != null && frontTyre != null && backTyre != null)
                    {
                        carSprite.enabled = blinkStage;

                        frontTyre.enabled = blinkStage;
                        backTyre.enabled = blinkStage;
                        if (carShadow != null)
                        {
                            carShadow.enabled = blinkStage;
                        }
                    }
                    blinkDelay = 0;
                }
            }
            else
            {
                isShieldOn = false;
                isInvulnerable = false;
                boxCollider.enabled = true;
                boxCollider.isTrigger = false;
                blinking = false;
                blinkTime = 0f;
            }
        }
        else
        {
            // Returns early when the sprites are already visible, so a car that is not blinking is
            // not touched every frame.
            if (blinkStage)
            {
                return;
            }
            isShieldOn = false;
        
            carSprite.enabled = true;

            frontTyre.enabled = true;
            backTyre.enabled = true;
            if (carShadow != null)
            {
                carShadow.enabled = true;
            }

            boxCollider.isTrigger = false;
            boxCollider.enabled = true;
            blinkStage = true;
        }
    }
        
    /// <summary>
    /// Runs only on the owning client. Blinking continues even after the game is over, but input,
    /// UI updates and nitro decay stop once the GameManager reports game over.
    /// </summary>
    void Update()
    {
        if (!IsOwner)
        {
            return;
        }

        // Blinking stops once health reaches zero, so the death animation is not hidden by flips.
        if(currentCarHealth > 0f)
        {
            BlinkLogic();
        }
        if (gameManager == null)
        {
            gameManager = FindAnyObjectByType<GameManager>();
        }
        if (gameManager != null && gameManager.isGameOver)
        {

            return;
        }

        // UI objects are found by tag and cached on the first frame they exist, so a scene that
        // loads them late still gets linked.
        if(UpBtn == null)
        {
            UpBtn = GameObject.FindGameObjectWithTag("UpButton");
        }

        if(DownBtn == null)
        {
            DownBtn = GameObject.FindGameObjectWithTag("DownButton");
        }
        if (healthBar == null)
        {
            healthBar = GameObject.FindGameObjectWithTag("HealthBar");
        }
        if (powerupHolder == null)
        {
            powerupHolder = GameObject.FindGameObjectWithTag("Power Up Sprite");
        }

        if (healthBar != null) // Add null checks to avoid errors
        {
            // Fill runs from 0 to 1; for example, 45 health out of 60 gives 0.75.
            healthBar.GetComponent<Image>().fillAmount = currentCarHealth / maxCarHealth;
        }

        if (Shock)
        {
            TakeDamage(shockdamage);
        }

        // Space uses a power-up only when the car has at least seven children, because the pickup
        // box is expected at child index 6.
        if (Input.GetKeyDown(KeyCode.Space) && transform.childCount > 6)
        {
            pickupBox = transform.GetChild(6);
            UsePowerUpServerRpc();
        }

        // After nitro, MaxSpeed falls by DeaccelerationTime units per second until it reaches
        // PostMaxSpeed. For example, from 40 to 20 at 5 per second takes 4 seconds; then the
        // flags, the nitro effect and the power-up icon are cleared.
        if (isNitroOver)
        {
            if (MaxSpeed > PostMaxSpeed)
            {
                MaxSpeed = MaxSpeed - (DeaccelerationTime * Time.deltaTime);
            }
            else
            {
                MaxSpeed = PostMaxSpeed;
                isNitroOver = false;
                isBoostOn = false;
                nitroPrefab.SetActive(false);
                ClearPowerUpImage();
            }
        }

        // Maps the current speed onto the pitch range; for example, speed 10 with MaxSpeed 20,
        // MinPitch 0.7 and MaxPitch 1.2 gives 0.95.
        audioSource.pitch = ConvertValue(CurrentCarSpeed, 0, MaxSpeed, MinPitch, MaxPitch);
    }

    /// <summary>
    /// Linear remap from one range to another. A reversed or empty range returns convertedMin,
    /// avoiding a division by zero. Values outside the input range are not clamped, so speed above
    /// initialMax gives a result above convertedMax.
    /// </summary>
    public static float ConvertValue(float value, float initialMin, float initialMax, float convertedMin, float convertedMax)
    {
        if (initialMin >= initialMax)
        {
            return convertedMin;
        }
        else if (convertedMin >= convertedMax)
        {
            return convertedMin;
        }
        return convertedMin + (value - initialMin) * (convertedMax - convertedMin) / (initialMax - initialMin);
    }

    /// <summary>
    /// Plays the idle clip once on all clients, then switches this AudioSource to the moving clip
    /// after half a second.
    /// </summary>
    public void CarAudio()
    {
        PlayAudioClip("idle");
        StartCoroutine(PlayCarAudio());
    }

    void Load()
    {
        selectedOption = PlayerPrefs.GetInt("selectedOption");
    }

    /// <summary>
    /// Moves the car one frame. It eases the acceleration toward AccelerationRate, adds it to the
    /// speed clamped to 0 to MaxSpeed, and moves right by that speed. It also turns the wheels and
    /// lerps the y position toward the current lane, with a lerp factor that grows with speed. Lane
    /// input is read only after the movement, so the car keeps moving even once the game is over.
    /// </summary>
    public void AutoCarMovement()
    {
        if (gameObject != null)
        {
            
            if (carSmoke != null)
            {
                carSmoke.SetActive(true);
            }
            //will increase the speed slowly until it reaches the maxspeed
            CurrentAcceleration = Mathf.Lerp(CurrentAcceleration, AccelerationRate, Time.deltaTime * AccelerationTime);
            CurrentCarSpeed += CurrentAcceleration * Time.deltaTime;
            //will clamp the speed after it crosses the max speed
            CurrentCarSpeed = Mathf.Clamp(CurrentCarSpeed, 0f, MaxSpeed);
            transform.Translate(Vector3.right * CurrentCarSpeed * Time.deltaTime);
            frontWheel.transform.Rotate(Vector3.back * CurrentCarSpeed * 7.2f);
            backWheel.transform.Rotate(Vector3.back * CurrentCarSpeed * 7.2f);
            // The lerp factor is speed reduced by SideFriction percent, times the frame time. For
            // example, speed 20 with SideFriction 0 at 0.02 s gives 0.4, so the car covers 40
            // percent of the remaining gap this frame.
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y
            , Lane.GetComponent<Lane>().laneposition[carlane].position.y
            , (CurrentCarSpeed - (CurrentCarSpeed * (SideFriction / 100))) * Time.deltaTime));

            if (GameManager.instance != null)
            {
                if (GameManager.instance.isGameOver)
                {
                    return;
                }
            }
            if (GameManagerNetwork.instance != null)//added null check
            {
                if (GameManagerNetwork.instance.isGameOver)
                {
                    return;
                }
            }
            // Only one of up or down is handled per frame, and up wins when both are pressed
            // together.
            if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.UpArrow))
            {
                MoveCarUpPressed();
            }
            else if (Input.GetKeyDown(KeyCode.S) || Input.GetKeyDown(KeyCode.DownArrow))
            {
                MoveCarDownPressed();
            }
            if (Input.GetKeyUp(KeyCode.W) || Input.GetKeyUp(KeyCode.UpArrow))
            {
                MoveCarUpReleased();
            }
            else if (Input.GetKeyUp(KeyCode.S) || Input.GetKeyUp(KeyCode.DownArrow))
            {
                MoveCarDownReleased();
            }
        }
    }

    /// <summary>
    /// Cuts the speed by a percentage; for example, deceleration 25 on speed 20 leaves 15.
    /// </summary>
    public void ReduceSpeed(float deceleration)
    {
        CurrentCarSpeed = CurrentCarSpeed - (CurrentCarSpeed * (deceleration / 100));
    }

    /// <summary>
    /// Moves up one lane when the latch is open, stopping at lane 3. At the top lane a press still
    /// uses the latch and, near the level end, still marks hasLaneChanged.
    /// </summary>
    public void MoveCarUpPressed()
    {
        if (GameManager.instance != null && GameManager.instance.isGameOver) return;
        if (carlane < 3)
        {
            if (isCarUp)
            {
                carlane++;
                isCarUp = false;
                if (levelEndStarted)
                {
                    hasLaneChanged = true;
                }
            }
        }
        else
        {
            if (isCarUp)
            {
                carlane = 3;
                isCarUp = false;
                if (levelEndStarted)
                {
                    hasLaneChanged = true;
                }
            }
        }
    }
    public void MoveCarUpReleased()
    {
        isCarUp = true;
    }
    /// <summary>
    /// Mirror of MoveCarUpPressed for moving down, stopping at lane 0.
    /// </summary>
    public void MoveCarDownPressed()
    {
        if (GameManager.instance != null && GameManager.instance.isGameOver) return;
        if (carlane > 0)
        {
            if (isCarDown)
            {
                carlane--;
                isCarDown = false;
                if (levelEndStarted)
                {
                    hasLaneChanged = true;
                }
            }
        }
        else
        {
            if (isCarDown)
            {
                carlane = 0;
                isCarDown = false;
                if (levelEndStarted)
                {
                    hasLaneChanged = true;
                }
            }
        }
    }
    public void MoveCarDownReleased()
    {
        isCarDown = true;
    }

    /// <summary>
    /// Only the server handles collisions; each one is matched by the other object's tag. An NPC
    /// hit halves the speed and deals 10 damage. Any tag not listed deals 8 damage and stops the
    /// car. Both of these start blinking and disable the collider until BlinkLogic turns it back
    /// on.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!IsServer)
            return;
        // Read here but not used by any branch.
        var contactPoint = collision.GetContact(0);
        var collisionTag = collision.gameObject.tag;
        switch (collisionTag)
        {
            case "NPC":
                blinking = true;
                isColliding = true;
                CurrentCarSpeed = CurrentCarSpeed * 0.5f;
                Speedreducer(CurrentCarSpeed);
                TakeDamage(10f);
                boxCollider.enabled = false;
                break;

            case "Tornado":
                // Removes a small, frame-time-based amount of speed once, on the first contact
                // only.
                CurrentCarSpeed -= 3 * Time.deltaTime;
                break;

            case "HealthPickup":
                // Zero damage still runs TakeDamage, which refreshes the low-health effect through
                // CheckHealthStatus.
                TakeDamage(0);
                break;

            case "BossBullets":
                Debug.Log("Collided With Bullet");
                TakeDamage(5);
                break;
            
            case "Rocket":
                // Rockets do nothing on first contact; damage comes from OnCollisionStay2D
                // instead.
                break;

            default:
                blinking = true;
                TakeDamage(8);
                boxCollider.enabled = false;
                CurrentCarSpeed = 0f;
                break;
        }
    }

    /// <summary>
    /// Deals 10 damage for every physics step a rocket stays in contact, so longer contact deals
    /// more damage.
    /// </summary>
    private void OnCollisionStay2D(Collision2D collision)
    {
        if (collision.gameObject.tag == "Rocket")
        {
            TakeDamage(10f);
        }
    }

    public void PlayPowerPickupEffect()
    {
        StartCoroutine(PlayEffect());
    }

    public void PlayDPSEffect()
    {
        dpsEffect.SetActive(true);
    }
    public void StopDPSEffect()
    {
        dpsEffect.SetActive(false);
    }

    IEnumerator PlayEffect()
    {
        if (powerPickupEffect != null)
        {
            powerPickupEffect.SetActive(true);
            yield return new WaitForSeconds(1f);
            powerPickupEffect.SetActive(false);
        }
    }

    /// <summary>
    /// The amount argument is not read. Until the accumulated timer passes 3 seconds, each call
    /// sets the speed to speedReducer times the frame time. Past 3 seconds, the timer resets and
    /// the speed jumps back to MaxSpeed.
    /// </summary>
    public void Speedreducer(float amount)
    {
        timer += Time.deltaTime;  //Timer Code
        if (CurrentCarSpeed > 0 && timer < 3f)
        {
            CurrentCarSpeed = speedReducer * Time.deltaTime;

        }
        if (timer > 3f)
        {
            timer = 0;
            CurrentCarSpeed = MaxSpeed;
            isColliding = false;
        }  

    }
            
    private void OnCollisionExit2D(Collision2D collision)
    {
        isColliding = false;
        sparkFX.SetActive(false);
    }
    /// <summary>
    /// Shield or invulnerability blocks all damage. Otherwise health drops, is clamped to 0 to
    /// maxCarHealth, and anything below 0.01 starts the death sequence. The health check runs both
    /// before and after the change.
    /// </summary>
    public void TakeDamage(float damage)
    {
        if (!isShieldOn && !isInvulnerable)
        {
            CheckHealthStatus();
            currentCarHealth -= damage;
            currentCarHealth = Mathf.Clamp(currentCarHealth, 0, maxCarHealth);
            CheckHealthStatus();
            if (currentCarHealth < 0.01f)
            {
                StartCoroutine(Die());
            }
        }
    }
    /// <summary>
    /// Finds the damage overlay by tag on each call. While health is under 30 percent of the
    /// maximum, each call flips the overlay's image and animator between on and off. At 30 percent
    /// or above, it leaves them as they are.
    /// </summary>
    void CheckHealthStatus()
    {
        damageEffect = GameObject.FindGameObjectWithTag("DmgVFX");
        if (currentCarHealth < maxCarHealth * 0.3f)
        {
            if (!isVFXPlaying && damageEffect != null)
            {
                isVFXPlaying = true;
                damageEffect.GetComponent<Image>().enabled = true;
                damageEffect.GetComponent<Animator>().enabled = true;
            }
            else if (isVFXPlaying && damageEffect != null)
            {
                isVFXPlaying = false;
                damageEffect.GetComponent<Image>().enabled = false;
                damageEffect.GetComponent<Animator>().enabled = false;
            }
        }
    }

    public void PlayerDeath()
    {
        StartCoroutine(Die());
    }

    /// <summary>
    /// Death sequence: it sets game over, plays the death animation and sound, and turns off the
    /// nitro, shield and damage effects. After 4 seconds it shows the game-over screen, freezes
    /// time and destroys the car. The wait is placed before setting timeScale to 0 because
    /// WaitForSeconds uses scaled time.
    /// </summary>
    IEnumerator Die()
    {
        healthBar.GetComponent<Image>().fillAmount = 0;
        isGameOver = true;
        GameManager.instance.isGameOver = true;
        carAnimator.enabled = true;
        carAnimator.SetTrigger("Death");  
        MaxSpeed = 0;
        frontTyre.gameObject.SetActive(false);
        backTyre.gameObject.SetActive(false);
        StopAudio();
        PlayAudioClip("death");
        nitroPrefab.SetActive(false);
        shieldPrefab.SetActive(false);
        dpsEffect.SetActive(false);
        yield return new WaitForSeconds(4);
        gameManager.GetComponent<GameManager>().DisplayGameOver();
        Time.timeScale = 0;
        Destroy(gameObject);
        
    }

    /// <summary>
    /// Starts a boost only when none is running and a power-up is held. The server then runs
    /// NitroBoost.
    /// </summary>
    public void CarBoost()
    {
        if (!isBoostOn && hasPowerUp)
        {
            isBoostOn = true;
            NitroBoostServerRpc();
        }
    }
    
    /// <summary>
    /// Raises MaxSpeed from the current speed to twice baseMaxSpeed over one second, holds it for
    /// the rest of NitroDuration, then sets isNitroOver so Update can bring it back down.
    /// FixedUpdate makes the actual speed follow MaxSpeed throughout.
    /// </summary>
    IEnumerator NitroBoost()
    {
        float accelerationDuration = 1f; // Acceleration period
        float maxBoostSpeed = baseMaxSpeed * 2f; // 2x the base speed

        float startSpeed = CurrentCarSpeed; // Start from the current speed

        nitroPrefab.SetActive(true);

        // Gradually increase MaxSpeed to the boosted speed during the acceleration phase
        float elapsedTime = 0f;
        while (elapsedTime < accelerationDuration)
        {
            MaxSpeed = Mathf.Lerp(startSpeed, maxBoostSpeed, elapsedTime / accelerationDuration);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        MaxSpeed = maxBoostSpeed; // Ensure it's set to the final value

        // Wait for the rest of the boost duration
        yield return new WaitForSeconds(NitroDuration - accelerationDuration);

        isNitroOver = true;
        hasPowerUp = false;
        ClearPowerUpImage();
        
    }

    /// <summary>
    /// During a boost or its wind-down, this pulls the speed toward MaxSpeed by at most
    /// AccelerationRate per second. For example, a rate of 10 at a 0.02 s step changes the speed by
    /// up to 0.2 per step.
    /// </summary>
    private void FixedUpdate()
    {
        if (isBoostOn || isNitroOver)
        {
            CurrentCarSpeed = Mathf.MoveTowards(CurrentCarSpeed, MaxSpeed, AccelerationRate * Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Stores nitro as the held power-up and shows its icon.
    /// </summary>
    public void PickUpNitro()
    {
        hasPowerUp = true;
        UpdatePowerUpImage(nitroPowerUpSprite);
    }

    // A method to update the power-up image
    private void UpdatePowerUpImage(Sprite powerUpSprite)
    {
        if (powerupHolderImage != null)
        {
            powerupHolderImage.sprite = powerUpSprite;
            powerupHolderImage.enabled = true; // Enable the image component
        }
    }

    // A method to clear the power-up image
    private void ClearPowerUpImage()
    {
        if (powerupHolderImage != null)
        {
            powerupHolderImage.sprite = null; // Clear the sprite
            powerupHolderImage.enabled = false; // Disable the image component
        }
    }

    /// <summary>
    /// Does nothing at full health. Otherwise it adds healthBoost, capped at the maximum; for
    /// example, 50 health with a boost of 20 and a maximum of 60 gives 60.
    /// </summary>
    public void HealthBoost()
    {
        if (currentCarHealth != maxCarHealth)
        {
            healthVFX.SetActive(true);
            currentCarHealth += healthBoost;
            currentCarHealth = Mathf.Clamp(currentCarHealth, 0, maxCarHealth);
        }
    }

    /// <summary>
    /// Rockets spawn at the front shooting point; the electric ball, grease and bomb spawn at the
    /// back point. All of them use the car's rotation and clear hasPowerUp.
    /// </summary>
    public void ShootRocket()
    {
        hasPowerUp = false;
        Instantiate(rocketPrefab, frontshootingPoint.position, transform.rotation);
        hasPowerUp = false;
    }
    
    /// <summary>
    /// Gives five seconds of shield and invulnerability. It also makes the collider a trigger so
    /// other cars pass through instead of colliding.
    /// </summary>
    public void ActivateShield()
    {
        hasPowerUp = true;
        isShieldOn = true;
        isInvulnerable = true;
        shieldPrefab.SetActive(true);
        boxCollider.isTrigger = true;//shield will disable carcollision 
        StartCoroutine(ShieldTimer());
    }
    IEnumerator ShieldTimer()
    {
        hasPowerUp = false;
        yield return new WaitForSeconds(5f);   //a small delay so that it doesn percieve cars collision
        isShieldOn = false;
        isInvulnerable = false;
        shieldPrefab.SetActive(false);
        boxCollider.isTrigger = false;

    }

    /// <summary>
    /// While Shock is true, Update applies shockdamage every frame until HideShockEffect clears it.
    /// </summary>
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

    public void DropElectricBall()
    {
        hasPowerUp = false;
        Instantiate(electricBallPrefab, backshootingPoint.position, transform.rotation);
        
        hasPowerUp = false;
    }

    public void SpillGrease()
    {
        hasPowerUp = false;
        Instantiate(greaseSpill, backshootingPoint.position, transform.rotation);
        Debug.Log("Grease Spill Code Working");
        hasPowerUp = false;
    }

    public void DropBomb()
    {
        hasPowerUp = false;
        Instantiate(bombPrefab, backshootingPoint.position, transform.rotation);
        hasPowerUp = false;
    }

    /// <summary>
    /// Sends the sound through a client RPC so every client plays it. The key must be one of those
    /// added in Awake.
    /// </summary>
    public void PlayAudioClip(string audioClipKey)
    {
        PlayAudioClipClientRpc(audioClipKey);
    }

    /// <summary>
    /// Waits half a second so the idle clip started in CarAudio is heard first.
    /// </summary>
    IEnumerator PlayCarAudio()
    {
        yield return new WaitForSeconds(0.5f);
        audioSource.clip = carMovingAudio;
        audioSource.volume = 1f;
        audioSource.Play();

    }

    void StopAudio()
    {
        audioSource.clip = null;
        audioSource.Stop();
    }

    //Network Implementation

    [ServerRpc]
    void UsePowerUpServerRpc()
    {
        // Counts each power-up use on the server. It then fetches child 6 again, since the
        // pickupBox set on the client is not sent with the RPC.
        powerupCounter = powerupCounter + 1;
        pickupBox = transform.GetChild(6);
        pickupBox.GetComponent<PickupBox>().UsePowerUp();
    }

    [ServerRpc]
    void NitroBoostServerRpc()
    {
        StartCoroutine(NitroBoost());
    }

    [ClientRpc]
    void PlayAudioClipClientRpc(string audioClipKey)
    {
        // Unknown keys only log a warning, so a mistyped key plays no sound without throwing an
        // error.
        if (audioClipDictionary.TryGetValue(audioClipKey, out AudioClip audioClip))
        {
            audioSource.PlayOneShot(audioClip);
        }
        else
        {
            Debug.LogWarning("Audio clip with key " + audioClipKey + " not found.");
        }
    }
}
