using System.Collections;
using UnityEngine;

// The scorpion's acid (DesertGameEndAnimation sets its strength by LevelType): the car it touches loses
// damagePerSecond health each second for damageDuration seconds, with the car's damage-over-time effect on.
public class AcidDamage : MonoBehaviour
{
    public float damageDuration;
    public float damagePerSecond;

    private bool hasHit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!hasHit && collision.CompareTag("Player"))
        {
            hasHit = true;
            PlayerCar playerCar = collision.GetComponent<PlayerCar>();
            playerCar.StartCoroutine(Burn(playerCar));
        }
    }

    private IEnumerator Burn(PlayerCar playerCar)
    {
        playerCar.PlayDPSEffect();
        for (float elapsed = 0f; elapsed < damageDuration; elapsed += Time.deltaTime)
        {
            yield return null;
            playerCar.TakeDamage(damagePerSecond * Mathf.Min(Time.deltaTime, damageDuration - elapsed));
        }
        playerCar.StopDPSEffect();
    }
}
