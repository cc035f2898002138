/*
 * A timed hazard that starts its sound on Start and destroys itself after bombIdleDuration
 * seconds. If a collider tagged Enemy, Player or NPC enters its trigger first, it explodes and
 * affects that car, then destroys itself two seconds later. Explode plays the explosion animation
 * and clip and disables the collider. Player hits also shake the main camera when it carries a
 * CameraShake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Bomb : MonoBehaviour
{
    /// <summary>
    /// The trigger name is hashed once per class, so Explode passes an int instead of looking up
    /// the string on every call.
    /// </summary>
    private static readonly int ExplodeTrigger = Animator.StringToHash("Explode");

    private AICar aiCar;
    private PlayerCar playerCar;
    private Animator animator;
    private BoxCollider2D bombCollider;
    private AudioSource audioSource;
    private NPCCar NPCCar;

    /// <summary>
    /// Both DestroyAfterLifetime and DelayedAction end in Destroy, and whichever wait finishes
    /// first removes the bomb.
    /// </summary>
    [SerializeField] private float bombIdleDuration;

    public float damage;

    public AudioClip explosionSound;

    void Start()
    {
        animator = GetComponent<Animator>();
        bombCollider = GetComponent<BoxCollider2D>();
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(DestroyAfterLifetime());
        audioSource.Play();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Enemy"))
        {
            Explode();
            Debug.Log(collision.name);
            aiCar = collision.GetComponent<AICar>();
            // Enemy and Player hits deal a fixed 8 damage and halve current speed, so a car at 20
            // drops to 10.
            aiCar.TakeDamage(8);
            aiCar.currentcarSpeed *= 0.5f;
            StartCoroutine(DelayedAction());
        }
        else if (collision.CompareTag("Player"))
        {
            Explode();
            Debug.Log(collision.name);
            playerCar = collision.GetComponent<PlayerCar>();
            playerCar.TakeDamage(8);
            playerCar.CurrentCarSpeed *= 0.5f;

            //Screen Shake
            if (Camera.main != null) // Ensure there is a main camera
            {
                CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
                if (cameraShake != null)
                {
                    cameraShake.Shake(0.25f, 0.2f);
                }
            }
            StartCoroutine(DelayedAction());
        }
        else if (collision.CompareTag("NPC"))
        {
            Explode(); // Call the explosion method
            Debug.Log(collision.name); // Log the collision name for debugging
            NPCCar = collision.GetComponent<NPCCar>(); // Get the NPC Car component
            // For NPC hits only the NPCCar component is destroyed; the NPC's GameObject stays in
            // the scene.
            Destroy(NPCCar); // Destroy the NPC Car component
            StartCoroutine(DelayedAction()); // Start any necessary delayed actions
        }
    }

    void Explode()
    {
        animator.SetTrigger(ExplodeTrigger);
        // Disabling the collider stops later trigger callbacks from reaching this bomb during the
        // two-second wait before it is destroyed.
        bombCollider.enabled = false;
        audioSource.clip = explosionSound;
        audioSource.Play();
    }

    IEnumerator DelayedAction()
    {
        // The wait gives the explosion animation and sound time to play before the object
        // disappears.
        yield return new WaitForSeconds(2f);
        Destroy(gameObject);
    }

    IEnumerator DestroyAfterLifetime()
    {
        yield return new WaitForSeconds(bombIdleDuration);
        Destroy(gameObject);
    }
}
