using UnityEngine;

public class SunController : MonoBehaviour
{
    [SerializeField] private float speed;
    [SerializeField] private float targetX;

    [SerializeField] private Transform cameraTransform; // Reference to the camera
    /// <summary>
    /// Looked up once; Update assumes a Countdown exists in the scene.
    /// </summary>
    private Countdown countdown;

    void Start()
    {
        countdown = FindObjectOfType<Countdown>();

        // Ensure the camera reference is set
        if (cameraTransform == null)
        {
            cameraTransform = Camera.main.transform;
        }
    }

    void Update()
    {
        if (countdown.isCountDownComplete) // Only move when countdown is complete
        {
            // Only X changes; Y and Z stay where they are.
            Vector3 destination = new Vector3(targetX, transform.position.y, transform.position.z);
            float step = Time.deltaTime * speed; // Using World Space Units as steps
            // MoveTowards never overshoots, so the sun stops exactly at targetX; speed 2 moves 2
            // units per second.
            transform.position = Vector3.MoveTowards(transform.position, destination, step);
        }
    }
}
