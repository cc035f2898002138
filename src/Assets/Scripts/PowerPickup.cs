/*
 * A one-shot pickup that rolls a random power-up when a player or enemy enters its trigger,
 * applies it at once and then destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerPickup : MonoBehaviour
{
    public PowerUp[] powerUps;
    [HideInInspector] public PowerUp powerUp;

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Player"))
        {
            powerUp = powerUps[Random.Range(0, powerUps.Length)];

            // Only "Nitro Boost" has an effect; the other listed names match a case and do nothing
            // before the pickup is destroyed.
            switch (powerUp.powerUpName)
            {
                case "Health Boost":
                    break;
                case "Nitro Boost":
                    other.GetComponent<PlayerCar>().CarBoost();
                    break;
                case "Rocket Fire":
                    break;
            }
            Destroy(gameObject);
        }
        else if(other.CompareTag("Enemy"))
        {
            // The enemy branch rolls without storing the result, so powerUp keeps its earlier
            // value.
            switch (powerUps[Random.Range(0, powerUps.Length)].powerUpName)
            {
                case "Health Boost":
                    break;

                case "Nitro Boost":
                    other.GetComponent<AICar>().CarBoost();
                    break;
                case "Rocket Fire":
                    break;
            }
            Destroy(gameObject);
        }
    }
}
