/*
 * A pickup that reacts when a car enters its trigger, either the Player-tagged car or one of the
 * Enemy-tagged cars found earlier. It plays its sound, calls HealthBoost on that car, hides its
 * sprite and collider at once, and destroys itself half a second later. The tagged cars and the
 * AudioSource are fetched only after a 0.1 second delay.
 */
using System.Collections;
using UnityEngine;

public class CarHealth : MonoBehaviour
{
    [SerializeField]
    private GameObject playerCar;
    [SerializeField]
    private GameObject[] aiCar;

    AudioSource audioSource;

    void Start()
    {
        
        StartCoroutine(FindPlayerCar());
    }



    IEnumerator FindPlayerCar()
    {
        // The wait gives objects created during other Start calls time to exist before the tag
        // search runs.
        yield return new WaitForSeconds(0.1f);

        playerCar = GameObject.FindGameObjectWithTag("Player");
        aiCar = GameObject.FindGameObjectsWithTag("Enemy");

        audioSource = GetComponent<AudioSource>();

    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.CompareTag("Player") && playerCar != null)
        {
            audioSource.Play();

            StartCoroutine(DestroyAfterSound());

            playerCar.GetComponent<PlayerCar>().HealthBoost();

            // Hiding instead of destroying keeps the AudioSource alive so the sound can play, and
            // turning off the collider stops a second trigger.
            gameObject.GetComponent<SpriteRenderer>().enabled = false;
            gameObject.GetComponent<Collider2D>().enabled = false;
        }
        else if (col.gameObject.CompareTag("Enemy"))
        {
            for (int i = 0; i < aiCar.Length; i++)
            {
                // Only enemies found at lookup time count, and the null check skips entries
                // destroyed since then.
                if (aiCar[i] != null && col.gameObject == aiCar[i])
                {
                    
                    audioSource.Play();

                    StartCoroutine(DestroyAfterSound());

                    aiCar[i].GetComponent<AICar>().HealthBoost();

                    gameObject.GetComponent<SpriteRenderer>().enabled = false;
                    gameObject.GetComponent<Collider2D>().enabled = false;

                    // Stopping at the first match means one pickup boosts one car.
                    break;
                }
            }
        }
    }
    
    IEnumerator DestroyAfterSound()
    {
        yield return new WaitForSeconds(0.5f);

        Destroy(gameObject);
    }
}
