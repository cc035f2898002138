/*
 * On start, places numberOfObstacles copies of the prefab one at a time, spawnDelay seconds apart,
 * each in a randomly chosen lane.
 */
using UnityEngine;
using System.Collections;

public class ObstacleSpawner : MonoBehaviour
{
    [SerializeField] private GameObject obstaclePrefab;

    public int numberOfObstacles = 5; 
    public float spawnRange = 10f;    
    public float obstacleSpacing = 5f;
    public Transform topLane;  
    public Transform bottomLane;
    public float spawnDelay = 1f;

    void Start()
    {
        StartCoroutine(SpawnObstacles());
    }

    IEnumerator SpawnObstacles()
    {
        for (int i = 0; i < numberOfObstacles; i++)
        {
            
            // The int overload of Range excludes the upper bound, so this is an even pick between
            // 0 and 1.
            Transform chosenLane = (Random.Range(0, 2) == 0) ? topLane : bottomLane;

           
            // The offset grows along x: with spacing 5, obstacle 0 sits at the lane position and
            // obstacle 3 at +15.
            Vector3 spawnPosition = chosenLane.position + new Vector3(obstacleSpacing * i, 0f, 0f);

            Instantiate(obstaclePrefab, spawnPosition, Quaternion.identity);

            yield return new WaitForSeconds(spawnDelay);
        }
    }
}
