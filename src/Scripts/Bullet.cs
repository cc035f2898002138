/*
 * Moves the bullet along its own left axis at Speed each frame and destroys it once LifeSpan
 * seconds have passed. When it touches a collider tagged Player, it deals Damage to that
 * PlayerCar, calls its hit handler, shakes the main camera if a CameraShake is present, and is
 * destroyed.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    float time;
    [SerializeField] private float Speed = 10f;
    [SerializeField] private float LifeSpan = 3f;
    [SerializeField] private float Damage = 5f;

    void Update()
    {
        transform.Translate(Speed * Time.deltaTime * Vector3.left);
        time += Time.deltaTime;
        // With the defaults, Speed 10 for LifeSpan 3 gives about 30 units of travel.
        if (time > LifeSpan)
        {
            DestroyImmediate(gameObject);
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
             PlayerCar player = collision.GetComponent<PlayerCar>();
            player.TakeDamage(Damage);
            player.BulletHit();

            CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
            if (cameraShake != null)
            {
                cameraShake.Shake(0.1f,0.2f); // Adjust the duration and magnitude as desired
            }
            Destroy(gameObject);
        }
    }
}
