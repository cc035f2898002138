/*
 * When a collider tagged TriggerTag enters, starts the attack on the first BossAIBase found in the
 * scene, or logs a warning if there is none.
 */
using UnityEngine;

public class BossAttackTrigger : MonoBehaviour
{
    [SerializeField] private string TriggerTag;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag(TriggerTag))
        {           
            BossAIBase boss = FindObjectOfType<BossAIBase>();

            if (boss != null)
            {
                boss.BossAttackOn();
                Debug.Log("Boss Starts to Attack Player");
            }
            else
            {
                Debug.LogWarning("No boss AI found in the scene!");
            }           
        }
    }
}
