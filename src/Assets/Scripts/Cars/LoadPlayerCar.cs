/*
 * Spawns at the spawn point the car prefab whose index is stored under selectedCar, using 0 when
 * nothing is saved.
 */
using UnityEngine;

public class LoadPlayerCar : MonoBehaviour
{

    public GameObject[] carPrefabs;

    public Transform spawnPoint;

    void Start()
    {
        int selectCar = PlayerPrefs.GetInt("selectedCar"); 
        Instantiate(carPrefabs[selectCar], spawnPoint.position, Quaternion.identity);
    }
}
