using UnityEngine;

public class NewSupermanCollision : MonoBehaviour
{
    [SerializeField]
    private Canvas canvas;
    [SerializeField]

    private float flyDistance = 50f;       // Distance Superman travels before returning
    [SerializeField]
    private float returnDelay = 1.5f;      // Delay before Superman returns
    [SerializeField]
    private float trackDuration = 4f;      // How long to track the player
    [SerializeField]
    private float increasedSpeed = 40f;    // Superman's return speed




    [SerializeField]
    private GameObject SupermanChild;
    [SerializeField]
    private GameObject AlertIcon;          // The red alert icon that tracks the player
    private Animator _animator;
    private GameObject _player;
    private bool AttackModeOn;
    private bool Returning;                // To track if Superman is returning
    private bool Tracking;                 // Whether Superman is tracking the player's Y position
    private bool TargetLocked;             // Has the target position been locked?
    private Vector3 targetLanePosition;    // The locked Y position for Superman's return
    private float lockedYPosition;         // Y position locked for the return
    [Range(0, 20)]
    [SerializeField]
    private float moveSpeed;
    [SerializeField]
    private float delay;
    private Lane laneManager;              // Reference to the Lane script
    private Transform[] lanePositions;     // Array of available lanes


    private Transform generatedLevelObject; // Reference to the parent object

    void Start()
    {
        _animator = GetComponent<Animator>();
        _animator.Play("Idle");

        SupermanChild.SetActive(false); // Deactivate at start
        AlertIcon.SetActive(false);     // Alert Icon disabled initially

        // Get the Lane manager to access lane positions
        laneManager = GameObject.FindWithTag("Lane").GetComponent<Lane>();
        lanePositions = laneManager.laneposition;

        // Get reference to the "GeneratedLevel" GameObject
        generatedLevelObject = GameObject.FindWithTag("GeneratedLevel").transform;
    }

    void Update()
    {
        if (_player == null) return;
        if (AttackModeOn)
        {
            if (!Returning)
            {
                FlyRight();
            }
            else
            {
                FlyLeft();
            }
        }

        if (Tracking && !TargetLocked)
        {
            TrackPlayer();
        }
    }

    // Superman flies right for a specific distance
    private void FlyRight()
    {
        SupermanChild.transform.Translate(moveSpeed * Time.deltaTime * Vector3.right);

        // After traveling a certain distance, switch to tracking the player
        if (SupermanChild.transform.position.x > _player.transform.position.x + flyDistance)
        {
            StartTracking();
            AttackModeOn = false;
            SupermanChild.SetActive(false);
        }
    }

    // Superman returns left to the locked Y position
    private void FlyLeft()
    {
        SupermanChild.transform.Translate(increasedSpeed * Time.deltaTime * Vector3.left);

        // Check if Superman hits the player
        if (SupermanChild.GetComponent<BoxCollider2D>().IsTouching(_player.GetComponent<BoxCollider2D>()))
        {
            Debug.Log("Superman hit the player!");
            _player.GetComponent<PlayerCar>().PlayerDeath();
            ResetSuperman(); // Reset Superman after hitting the player
            return;
        }

        // Destroy Superman if he goes out of bounds
        if (SupermanChild.transform.position.x < _player.transform.position.x - flyDistance)
        {
            Debug.Log("Superman missed the player and is out of bounds.");
            Destroy(this.gameObject);
        }
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            _animator.CrossFade("RoadCrash", 0.1f, 0);
            _player = collision.gameObject;
            GetComponent<BoxCollider2D>().enabled = false;
            Invoke("ReparentSuperman", delay);
        }

    }

    private void ReparentSuperman()
    {
        SupermanChild.transform.SetParent(generatedLevelObject); // Move SupermanChild under GeneratedLevel
        StartAttackMode();
    }

    // Start Superman's attack mode
    private void StartAttackMode()
    {
        AttackModeOn = true;
        SupermanChild.SetActive(true); // Activate Superman
        Debug.Log("Superman started attack mode at position: " + SupermanChild.transform.position);
    }

    // Start tracking the player's Y position with the alert icon
    private void StartTracking()
    {
        Tracking = true;
        AlertIcon.SetActive(true); // Show the red alert icon for tracking

        // After the tracking duration, lock the target Y position
        Invoke("LockTarget", trackDuration);
    }

    // Track the player's Y position with the alert icon
    private void TrackPlayer()
    {
        if (_player != null)
        {
            // Find the closest lane Y position
            float closestDistance = float.PositiveInfinity;
            Transform closestLane = null;
            foreach (Transform lane in lanePositions)
            {
                float distance = Mathf.Abs(lane.position.y - _player.transform.position.y);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestLane = lane;
                }
            }

            if (closestLane != null)
            {
                // Convert world position to screen space for the UI icon
                RectTransform iconRect = AlertIcon.GetComponent<RectTransform>();
                Vector3 screenPosition = Camera.main.WorldToScreenPoint(closestLane.position);

                // Convert screen position to local canvas space
                Vector2 localPoint;
                RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, screenPosition, canvas.worldCamera, out localPoint);
                iconRect.anchoredPosition = new Vector2(iconRect.anchoredPosition.x, localPoint.y);
                Debug.Log("Alert Icon Position: " + AlertIcon.transform.localPosition);
            }
        }
    }

    // Lock the Y position of the player for Superman's return
    private void LockTarget()
    {
        Tracking = false; // Stop tracking the player
        TargetLocked = true; // Lock the target
        float playerYPosition = _player.transform.position.y;

        // Snap the player's Y position to the closest lane (the lane the alert icon shows)
        lockedYPosition = FindClosestLaneYPosition(playerYPosition);

        Debug.Log("Locked Y Position (Closest Lane): " + lockedYPosition);

        AlertIcon.SetActive(false); // Hide the alert icon

        // Define the locked position for Superman's return attack
        targetLanePosition = new Vector3(SupermanChild.transform.position.x + flyDistance, lockedYPosition - 4, SupermanChild.transform.position.z);
        Debug.Log("Target locked at position: " + targetLanePosition);

        // After a delay, initiate Superman's return
        Invoke("StartReturnAttack", returnDelay);
    }

    // Start Superman's return attack toward the locked lane position
    private void StartReturnAttack()
    {
        Returning = true;
        AttackModeOn = true;
        Vector2 newPosition = new Vector2(SupermanChild.transform.position.x, lockedYPosition - 4f);
        SupermanChild.transform.position =newPosition;
        SupermanChild.transform.localScale = new Vector3(-1f, 1f, 1f);
        SupermanChild.SetActive(true); // Reactivate Superman

        Debug.Log("Superman is performing the return attack at position: " + SupermanChild.transform.position);
    }

    // Reset Superman back to his original state after the attack
    private void ResetSuperman()
    {
        Returning = false;
        AttackModeOn = false;
        SupermanChild.SetActive(false);
        AlertIcon.SetActive(false);
        TargetLocked = false;
        Debug.Log("Superman reset.");
    }

    // Helper method to snap Y position to the closest lane
    private float FindClosestLaneYPosition(float yPos)
    {
        float closestLaneY = lanePositions[0].position.y;
        float closestDistance = Mathf.Abs(yPos - closestLaneY);

        foreach (Transform lane in lanePositions)
        {
            float distance = Mathf.Abs(yPos - lane.position.y);
            if (distance < closestDistance)
            {
                closestLaneY = lane.position.y;
                closestDistance = distance;
            }
        }
        Debug.Log("Input Y Position: " + yPos);
        Debug.Log("Closest lane Y position found: " + closestLaneY);
        return closestLaneY;
    }
}
