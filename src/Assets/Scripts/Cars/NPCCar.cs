/*
 * Moves a traffic car along x each frame, spins its wheels, and eases its height toward the Lane
 * object's lane position picked by randomNumber. Forward-driving cars cast a ray ahead: a
 * RoadBlock makes them pick a random lane, and lane-tagged obstacles set the lane directly. A
 * first hit from a Player or Enemy stops the car and shows smoke, while a second hit or TakeDamage
 * hides it and destroys it shortly after. Touching anything else destroys it at once, and cars far
 * behind the player and off the left of the screen are removed.
 */
using System.Collections;
using UnityEngine;

public class NPCCar : MonoBehaviour
{
    [SerializeField] private GameObject frontWheel;
    [SerializeField] private GameObject backWheel;


    [SerializeField] private float carUpSpeed;
    public float currentcarSpeed;

    public float raycastDistance = 5f;
    [SerializeField] private GameObject smoke;

    [SerializeField] private float timer;

    [SerializeField] private bool isTriggered = false;


    private float destroyDistanceBehindPlayer = 20f;

    [SerializeField] private bool IsReverseDrive;

    private Transform frontWheelTransform;
    private Transform backWheelTransform;
    private PlayerCar playerCar;
    private GameObject Lane;
    private Camera mainCamera;
    private SpriteRenderer spriteRenderer;

    private int randomNumber;    
    private int hitCounter;

    private void Awake()
    {
        // Cached once so MoveCar can rotate the wheels every frame without looking them up again.
        frontWheelTransform = frontWheel.transform;
        backWheelTransform = backWheel.transform;
    }

    void Start()
    {
        Lane = GameObject.FindWithTag("Lane");
        mainCamera = Camera.main;
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        if (playerCar == null)
        {
            // Searched for every frame until found, and CheckIfBehindPlayer does nothing until
            // then.
            playerCar = FindAnyObjectByType<PlayerCar>();
        }

        MoveCar();
        CheckIfBehindPlayer();
    }

    private void MoveCar()
    {
        Vector3 direction = IsReverseDrive ? Vector3.left : Vector3.right;
        // Wheels get a negative z rotation when driving right and a positive one in reverse.
        float wheelRotationAngle = IsReverseDrive ? 1 : -1;

        transform.Translate(currentcarSpeed * Time.deltaTime * direction);

        // Degrees per frame are speed times 50 scaled by timeScale, not deltaTime; e.g. speed 4
        // gives 200 degrees each frame, and spinning stops when timeScale is 0.
        frontWheelTransform.Rotate(Vector3.forward * (currentcarSpeed * 50f * wheelRotationAngle * Time.timeScale));
        backWheelTransform.Rotate(Vector3.forward * (currentcarSpeed * 50f * wheelRotationAngle * Time.timeScale));

        // The lerp factor closes that fraction of the gap each frame; e.g. carUpSpeed 5 at 0.02 s
        // moves 10% of the way toward the lane's y. randomNumber starts at 0, so lane 0 is the
        // default.
        transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, Lane.GetComponent<Lane>().laneposition[randomNumber].position.y, carUpSpeed * Time.deltaTime), transform.position.z);

        if (!IsReverseDrive)
        {
            HandleRaycast();
        }
    }


    private void HandleRaycast()
    {
        // The ray starts 1.3 units ahead of and 0.2 above the pivot and points right, the forward
        // direction.
        RaycastHit2D hit = Physics2D.Raycast(transform.position + new Vector3(1.3f, 0.2f), Vector2.right, raycastDistance);


        if (hit.collider != null)
        {
            switch (hit.collider.tag)
            {
                case "RoadBlock":
                    // ChangeLane runs on each frame the ray keeps hitting a block, and that is the
                    // only thing that advances its timer.
                    ChangeLane();
                    break;
                case "SOBSLane 0":
                    // Lane-tagged obstacles set the lane index from the tag's digit, which indexes
                    // laneposition 0 to 3.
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

    private void CheckIfBehindPlayer()
    {
        if (playerCar == null) return;

        // Both conditions must hold: more than 20 units behind the player, and the pivot left of
        // the camera view (viewport x below 0).
        if (transform.position.x < playerCar.transform.position.x - destroyDistanceBehindPlayer && mainCamera.WorldToViewportPoint(transform.position).x < 0)
        {
            Destroy(gameObject);
        }
    }

    private void ChangeLane()
    {
        if (timer > 0.5f)
        {
            // After more than 0.5 s of blocked frames this picks a lane from 0 to 3, since the
            // integer Range excludes its maximum, and it may pick the current one.
            randomNumber = Random.Range(0, 4);
            timer = 0;
        }
        else
        {
            timer += Time.deltaTime;
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        string collisionTag = collision.gameObject.tag;

        if (collisionTag == "Player" || collisionTag == "Enemy")
        {
            // Records whether the latest car hit came from the player.
            isTriggered = collisionTag == "Player";

            // Any car hit stops this car, and nothing here restores its speed.
            currentcarSpeed = 0;

            hitCounter++;

            // Only the first and second hits act; later hits just raise the counter.
            if (hitCounter == 1)
            {
                PlaySmokeAnimation();
            }
            else if (hitCounter == 2)
            {
                Die();
            }
        }
        else
        {
            // Any other collision removes the car at once, with no smoke or delay.
            Destroy(gameObject);
        }
    }

    void PlaySmokeAnimation()
    {
        smoke.SetActive(true);
        smoke.GetComponent<Animator>().SetTrigger("Loop");
    }
    public void TakeDamage(float damage)
    {
        // The damage amount is ignored, so any damage kills the car.
        Die();
    }

    void Die()
    {
         StartCoroutine(NPCCarDeath());
    }

    IEnumerator NPCCarDeath()
    {
        // The sprite is hidden after 0.1 s and the object destroyed 0.5 s later, and Update keeps
        // moving it meanwhile if its speed isn't 0.
        yield return new WaitForSeconds(0.1f);

        spriteRenderer.enabled = false;
        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }


}
