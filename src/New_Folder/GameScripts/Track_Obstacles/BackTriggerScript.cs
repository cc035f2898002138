/*
 * Penalises a car entering this trigger: the entering Player or Enemy car loses 8 health, stops
 * and blinks, and the player also gets a camera shake. Then the assigned playerCar, or else aiCar,
 * takes 5 damage and loses a quarter of its speed unless invulnerable.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class BackTriggerScript : MonoBehaviour
{
    public PlayerCar playerCar;
    public AICar aiCar;
    public int currentLane;
    private enum Cartype { PLAYER, AICAR}
    Camera mainCamera;
    void Start()
    {
        // Uses the first Camera found; the shake in SpeedReducer needs a CameraShake component on
        // it.
        mainCamera = FindObjectOfType<Camera>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Check for PlayerCar before reducing speed
            SpeedReducer(collision, Cartype.PLAYER);
        }
        else if (collision.CompareTag("Enemy"))
        {
            // Check for AICar before reducing speed
            SpeedReducer(collision, Cartype.AICAR);
        }
    }

    private void SpeedReducer(Collider2D collider, Cartype cartype)
    {
        if (cartype == Cartype.PLAYER)
        {
            if (collider.TryGetComponent(out PlayerCar player))
            {
                player.TakeDamage(8f);
                player.CurrentCarSpeed = 0;
                player.blinking = true;
                mainCamera.GetComponent<CameraShake>().Shake(0.02f, 0.1f);
            }
        }
        else if (cartype == Cartype.AICAR && collider.TryGetComponent(out AICar aicar))
        {
            aicar.currentcarSpeed = 0;
            aicar.TakeDamage(8f);
            aicar.blinking = true;

        }


        // Works on the inspector-assigned cars, not the collider; if the entering car is the
        // assigned one, its speed is already 0, so the 0.75 multiplier leaves it at 0.
        if (playerCar != null)
        {
            if (playerCar.isInvulnerable == false)
            {
                playerCar.TakeDamage(5f); // Apply damage to player 
                playerCar.CurrentCarSpeed *= 0.75f;
            }
        }
        else if (aiCar != null && aiCar.isInvulnerable == false)
        {
            aiCar.TakeDamage(5f);
            aiCar.currentcarSpeed *= 0.75f;
        }
    }
}
