/*
 * Reacts to solid collisions. A Player car is set blinking, and if the main camera has a
 * CameraShake it shakes for 0.25 with strength 0.2. An Enemy car only has its AICar set blinking.
 */
using UnityEngine;

public class StaticObstacle : MonoBehaviour
{
    BoxCollider2D boxCollider;

    PlayerCar playerCar;
    AICar aiCar;

    void Start()
    {
        boxCollider = GetComponent<BoxCollider2D>();
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playerCar = collision.gameObject.GetComponent<PlayerCar>();
            playerCar.blinking = true;

            // Trigger the camera shake
            CameraShake cameraShake = Camera.main.GetComponent<CameraShake>();
            if (cameraShake != null)
            {
                cameraShake.Shake(0.25f, 0.2f); // Adjust duration and strength as needed
            }
        }
        else if (collision.gameObject.CompareTag("Enemy"))
        {
            aiCar = collision.gameObject.GetComponent<AICar>();
            aiCar.blinking = true;
        }

    }
}
