using UnityEngine;

/// <summary>
/// Moves the mummy obstacle left at moveSpeed. When the player car touches it, the car's speed is
/// set to 0, the mummy stops, and its hit animation, hit sound and mummy sound play.
/// </summary>
public class DesertMummy : MonoBehaviour
{
    public float moveSpeed;
    private static readonly int CarHit = Animator.StringToHash("CarHit");
    private Animator animator;

    [Header("Audio Clips")]
    [SerializeField] private AudioClip hitAudio;
    [SerializeField] private AudioClip mummyAudio;

    private AudioSource audioSource;
    
    private void Start()
    {
        animator = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        // Translate moves in the object's local space.
        transform.Translate(Vector3.left*moveSpeed*Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            collision.gameObject.GetComponent<PlayerCar>().CurrentCarSpeed = 0f;
            audioSource.clip = hitAudio;
            animator.SetTrigger(CarHit);
            audioSource.Play();
            // Stops this obstacle after the hit; the car's speed is left at 0 by this script.
            moveSpeed = 0f;
           audioSource.PlayOneShot(mummyAudio);
        }
    }
}
