/*
 * A dropped spike that cuts the speed of a Player-tagged car touching it to a quarter and shakes
 * the camera. It destroys itself spikeIdleDuration seconds after Start.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class SpikeDrop : MonoBehaviour
{
    [SerializeField] private float spikeIdleDuration  ;
    private PlayerCar playerCar;

    private void Start()
    {
        StartCoroutine(DestroyAfterLifetime());
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player")) // Adjust the tag according to your player's tag
        {
            playerCar = collision.GetComponent<PlayerCar>();
            // Each entry applies the cut again: 20 becomes 5, and a second contact makes it 1.25.
            playerCar.CurrentCarSpeed *= .25f; 
            var cameraShake = Camera.main.GetComponent<CameraShake>();
            if (cameraShake != null)
            {
                cameraShake.Shake(.25f, 0.2f);
            }
        }
    }

    private IEnumerator DestroyAfterLifetime()
    {
        yield return new WaitForSeconds(spikeIdleDuration);

        Destroy(gameObject);
    }
}
