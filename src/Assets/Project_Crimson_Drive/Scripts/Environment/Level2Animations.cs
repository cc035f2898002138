/*
 * Drives the alien obstacle that drifts down and left. Touching the player starts brief slow
 * motion, cuts the car's speed by 3 and plays the hit and alien sounds. About 4 seconds later the
 * car's speed goes back to its maximum and the obstacle is destroyed. Touching an AI car cuts its
 * speed by 3 with no restore.
 */
using System.Collections;
using UnityEngine;

public class Level2Animations : MonoBehaviour
{
    private Animator anim;
    private PlayerCar car;
    public float moveDownSpeed;
    public float moveLeftSpeed;
    private AudioSource audioSource;
    private AICar aiCar;
    private BoxCollider2D boxCollider;

    [Header("Audio Clips")]
    [SerializeField] private AudioClip hitClip;
    [SerializeField] private AudioClip alienClip;

    private void Start()
    {
        anim = GetComponent<Animator>();
        audioSource = GetComponent<AudioSource>();
        boxCollider = GetComponent<BoxCollider2D>();
    }

    private void Update()
    {
        transform.Translate(Vector3.down * (moveDownSpeed * Time.deltaTime));
        transform.Translate(Vector3.left * (moveLeftSpeed * Time.deltaTime));
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // A timeScale of 0.1 slows scaled time tenfold, so the 0.05 s wait in
            // RevertCollisionEffect lasts about 0.5 s of real time.
            Time.timeScale = 0.1f;
            anim.SetTrigger("CarHit");
            audioSource.clip = hitClip;
            audioSource.Play();
            StartCoroutine(RevertCollisionEffect());
            // Only the sideways drift stops; the object keeps moving down.
            moveLeftSpeed = 0;
            car = other.GetComponent<PlayerCar>();
            // Example: a car at 12 drops to 9.
            car.CurrentCarSpeed -= (3f);
            audioSource.PlayOneShot(alienClip);
        }

        else if(other.gameObject.CompareTag("Enemy"))
        {
            anim.SetTrigger("CarHit");
            audioSource.Play();
            aiCar = other.GetComponent<AICar>();
            aiCar.currentcarSpeed -= 3;

        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            // While the player overlaps, each physics step sets slow motion again, so it lasts
            // past the coroutine's reset until the collider is turned off or the player leaves.
            Time.timeScale = 0.1f;
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.CompareTag("Player"))
        {
            Time.timeScale = 1f;
        }
    }

    private IEnumerator RevertCollisionEffect()
    {
        yield return new WaitForSeconds(0.05f);

        Time.timeScale = 1;
        yield return new WaitForSeconds(0.1f);
        gameObject.GetComponent<BoxCollider2D>().enabled = false;
        yield return new WaitForSeconds(4);
        // Restores the car to its maximum speed, not to the speed it had before the hit.
        car.CurrentCarSpeed = car.MaxSpeed;
        Time.timeScale = 1;
        Destroy(gameObject);
        
        
    }

    private IEnumerator AICarCollisionEffect()
    {
        yield return new WaitForSeconds(2f);
        aiCar.currentcarSpeed = aiCar.maxSpeed;
    }
}
