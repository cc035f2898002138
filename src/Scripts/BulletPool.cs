using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fixed-size pool: only initialPoolSize bullets are ever created, and GetBullet never adds more.
/// </summary>
public class BulletPool : MonoBehaviour
{
    public GameObject bulletPrefab; // Prefab of the bullet object
    private int initialPoolSize = 3; // Number of bullets to create initially

    private List<GameObject> bulletPool; // List to store inactive bullets

    public static BulletPool instance;


    private void Awake()
    {
        // No duplicate check, so the last pool to wake becomes the instance.
        instance = this;
    }


    private void Start()
    {
        // Create the initial object pool
        bulletPool = new List<GameObject>();
        // The list exists only after Start, so calling GetBullet before then throws.
        for (int i = 0; i < initialPoolSize; i++)
        {
            GameObject bullet = Instantiate(bulletPrefab, transform.position, transform.rotation);
            bullet.SetActive(false); // Deactivate the bullet by default
            bulletPool.Add(bullet);
        }
    }

    // Get an inactive bullet from the pool
    public GameObject GetBullet()
    {
        // Loop through the bullet pool and return an inactive bullet
        foreach (GameObject bullet in bulletPool)
        {
            if (!bullet.activeInHierarchy)
            {
                bullet.SetActive(true);
                // Once all three bullets are active, this returns null and callers must handle it.
                return bullet;
            }
        }

        // If no inactive bullets are found in the pool, return null
        return null;
    }

    // Return a bullet to the pool after it's no longer needed
    public void ReturnBullet(GameObject bullet)
    {
        // Only active bullets are reset, so returning a bullet twice has no further effect.
        if (bullet.activeInHierarchy)
        {
            bullet.SetActive(false);
            bullet.transform.position = transform.position;
        }
    }


    void Update()
    {

    }
}
