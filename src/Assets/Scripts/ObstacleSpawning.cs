/*
 * Sets hasSpawned the first time an object tagged Player enters the trigger; later entries leave
 * the flag unchanged.
 */
using UnityEngine;

public class ObstacleSpawning : MonoBehaviour
{
    [SerializeField] private Transform spawnPoint;
    public GameObject spawnItem;

    bool hasSpawned;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.CompareTag("Player"))
        {

            if (!hasSpawned)
            {
                hasSpawned = true;
            }
        }
        
    }
}
