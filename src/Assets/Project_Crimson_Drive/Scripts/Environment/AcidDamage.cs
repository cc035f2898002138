using System;
using System.Collections;
using UnityEngine;

// The scorpion's acid (DesertGameEndAnimation sets its strength by LevelType): a car it touches loses
// damagePerSecond health each second for damageDuration seconds, even after the acid is gone.
public class AcidDamage : MonoBehaviour
{
    public float damageDuration;
    public float damagePerSecond;

    private bool hasHit;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (hasHit)
        {
            return;
        }
        if (collision.CompareTag("Player") && collision.TryGetComponent(out PlayerCar player))
        {
            hasHit = true;
            player.StartCoroutine(Burn(player.TakeDamage, player.PlayDPSEffect, player.StopDPSEffect));
        }
        else if (collision.CompareTag("Enemy") && collision.TryGetComponent(out AICar aiCar))
        {
            hasHit = true;
            aiCar.StartCoroutine(Burn(aiCar.TakeDamage, null, null));
        }
    }

    private IEnumerator Burn(Action<float> takeDamage, Action onStart, Action onEnd)
    {
        onStart?.Invoke();
        float elapsed = 0f;
        while (elapsed < damageDuration)
        {
            yield return null;
            float step = Mathf.Min(Time.deltaTime, damageDuration - elapsed);
            elapsed += step;
            takeDamage(damagePerSecond * step);
        }
        onEnd?.Invoke();
    }
}
