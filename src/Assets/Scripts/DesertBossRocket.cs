/*
 * Moves along its own local left at Speed and destroys itself after LifeSpan seconds, about 30
 * units at the defaults. When it hits a Player-tagged collider, it damages and notifies that car,
 * destroys itself, and shakes the main camera if a CameraShake is present.
 */
using UnityEngine;

public class DesertBossRocket : MonoBehaviour
{
    [SerializeField] private float Speed=10f;
    [SerializeField] private float LifeSpan=3f;
    [SerializeField] private float Damage=5f;
    
    private float time;
    private void Update()
    {
        transform.Translate(Speed * Time.deltaTime * Vector3.left);

        time += Time.deltaTime;

        if(time>LifeSpan)
        {
            DestroyImmediate(gameObject);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player")) // Adjust the tag according to your player's tag
        {
            PlayerCar playerCar = collision.GetComponent<PlayerCar>();
            // Relies on the Player-tagged collider carrying a PlayerCar component.
            playerCar.TakeDamage(Damage);
            this.gameObject.GetComponent<SpriteRenderer>().enabled = false;
            playerCar.RocketHit();
            Destroy(gameObject);
            var cameraShake = Camera.main.GetComponent<CameraShake>();
            if (cameraShake != null)
            {
                cameraShake.Shake(0.1f, 0.2f);
            }
        }
    }
}
