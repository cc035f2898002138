using UnityEngine;

public class AiSpawner : MonoBehaviour
{

    [SerializeField] GameObject NPCCar;
    [SerializeField] Transform spawnPoint;
    // Start is called before the first frame update
    void Start()
    {
        GameObject NPC = Instantiate(NPCCar, spawnPoint.position, Quaternion.identity);

        // The spawned car takes the spawn point's layer for physics and camera filtering.
        NPC.layer = spawnPoint.gameObject.layer;

    }
}
