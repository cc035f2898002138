using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RubberBanding : MonoBehaviour
{
    public float maxSpeed = 10f;     // Max speed for AI cars
    public float minDistance = 5f;   // Minimum distance for rubber-banding effect
    public GameObject playerCar;     // Reference to the player's car
    public List<GameObject> aiCars;      // Assuming you have a list of AI cars

    public float newSpeed;           // Speed based on distance from the player

    void Start()
    {
        // Find the player car by its tag at the start
        StartCoroutine(FindPlayerCar());
    }

    void Update()
    {
        // Return if player car is null or no AI cars are found
        if (playerCar == null || aiCars.Count == 0)
            return;

        // Starting at Infinity means an empty or all-null list never triggers rubber-banding
        // below.
        float closestDistance = Mathf.Infinity;

        // Loop through all AI cars to find the closest one to the player
        foreach (GameObject aiCar in aiCars)
        {
            if (aiCar == null) continue; // Skip if the AI car is null

            float distance = Vector2.Distance(playerCar.transform.position, aiCar.transform.position);
            if (distance < closestDistance)
            {
                closestDistance = distance;
            }
        }

        // If the closest AI car is within the minDistance, start rubber-banding
        if (closestDistance < minDistance)
        {
            // Example: minDistance 5 and closest 2 give 0.4, so newSpeed lies 40% of the way from
            // maxSpeed toward the player's speed.
            float speedFactor = closestDistance / minDistance; // 1 when far, 0 when very close
            newSpeed = Mathf.Lerp(maxSpeed, playerCar.GetComponent<PlayerCar>().CurrentCarSpeed, speedFactor);

            // Apply the speed change to all AI cars
            foreach (GameObject aiCar in aiCars)
            {
                AICar aiCarComponent = aiCar.GetComponent<AICar>();
                // Cars with boost on keep their current maxSpeed.
                if (aiCarComponent != null && (!aiCarComponent.isBoostOn))
                {
                    aiCarComponent.maxSpeed = newSpeed;
                }
            }
        }
    }

    // Method to find the player car asynchronously
    IEnumerator FindPlayerCar()
    {
        // Polls every frame until a Player and at least one Enemy exist, and rebuilds the list on
        // each pass.
        while (playerCar == null || aiCars.Count == 0)
        {
            playerCar = GameObject.FindGameObjectWithTag("Player");
            aiCars = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
            yield return null;  // Wait for the next frame
        }
    }

    // Function to remove an AI car from the list
    public void RemoveAICar(GameObject aiCar)
    {

        // Removing a car not in the list has no effect.
        aiCars.Remove(aiCar);  // Remove the AI car from the list
    }
}
