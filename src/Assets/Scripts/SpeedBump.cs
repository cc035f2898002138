/*
 * Lowers the PlayerCar speed by 3 each time an object tagged Player enters this trigger.
 */
using UnityEngine;

public class SpeedBump : MonoBehaviour
{
    [SerializeField] private PlayerCar playerCar;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        playerCar = collision.GetComponent<PlayerCar>();

        if (collision.CompareTag("Player"))
        {
            playerCar.CurrentCarSpeed -= 3;
        }
    }
}
