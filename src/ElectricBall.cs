/*
 * A short-lived shock hazard whose circle trigger turns on half a second after Start. Each Player,
 * Enemy or NPC that enters it gets its own coroutine, dealing damage at fixed intervals for
 * timeToShock seconds. Player and Enemy cars also show a shock effect for that time. A count of
 * running shock coroutines lets the ball hide and destroy itself when the last one ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElectricBall : MonoBehaviour
{
    CircleCollider2D Col2D;
    SpriteRenderer spriteRenderer;

    [SerializeField]
    float timeToShock = 6;
    [SerializeField]
    float damage = 5;
    [SerializeField]
    float damageInterval = 2;
    int shocking;




    private void Awake()
    {
        Col2D= GetComponent<CircleCollider2D>();
        spriteRenderer= GetComponent<SpriteRenderer>();
    }

    // Start is called before the first frame update
    void Start()
    {
        // Until the delay ends, the collider keeps whatever enabled state the object was created
        // with.
        StartCoroutine(EnableColliderAfterDelay(0.5f));
    }
    IEnumerator EnableColliderAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        Col2D.enabled = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") || collision.CompareTag("Enemy") || collision.CompareTag("NPC"))
        {
            // A car that leaves and re-enters starts another coroutine alongside any that are
            // still running.
            StartCoroutine(ApplyDamageOverTime(collision.gameObject));
        }
    }

    IEnumerator ApplyDamageOverTime(GameObject target)
    {
        float elapsedTime = 0;
        // Counts running shock coroutines; each one decrements it when its loop ends.
        shocking++;

        TriggerShockEffect(target, true);

        // Damage lands before each wait. With the defaults of 6 and 2, the target is hit at 0, 2
        // and 4 seconds (three hits of 5), and the effect ends at 6.
        while (elapsedTime < timeToShock)
        {
            ApplyDamage(target);
            elapsedTime += damageInterval;
            yield return new WaitForSeconds(damageInterval);
        }

        TriggerShockEffect(target, false);
        // Only the coroutine that brings the count to zero finishes the ball, so overlapping
        // shocks all run out first.
        if (--shocking == 0)
        {
            FinishEffect();
        }
    }

    /// <summary>
    /// Damage goes through whichever car component matches the target's tag.
    /// </summary>
    void ApplyDamage(GameObject target)
    {
        if (target.CompareTag("Player"))
        {
            target.GetComponent<PlayerCar>()?.TakeDamage(damage);
        }
        else if (target.CompareTag("Enemy"))
        {
            target.GetComponent<AICar>()?.TakeDamage(damage);
        }
        else if (target.CompareTag("NPC"))
        {
            target.GetComponent<NPCCar>()?.TakeDamage(damage);
        }
    }

    void TriggerShockEffect(GameObject target, bool shouldShow)
    {
        if (target.CompareTag("Player"))
        {
            PlayerCar playerCar = target.GetComponent<PlayerCar>();
            if (shouldShow)
                playerCar?.DisplayShockEffect();
            else
                playerCar?.HideShockEffect();
        }
        else if (target.CompareTag("Enemy"))
        {
            AICar aiCar = target.GetComponent<AICar>();
            if (shouldShow)
                aiCar?.DisplayShockEffect();
            else
                aiCar?.HideShockEffect();
        }
        else if (target.CompareTag("NPC"))
        {
            NPCCar npcCar = target.GetComponent<NPCCar>();
        }
    }
    void FinishEffect()
    {
        // Collider and sprite are switched off at once, because Destroy takes effect only at the
        // end of the current frame.
        Col2D.enabled = false;
        spriteRenderer.enabled = false;
        Destroy(gameObject);
    }


}
