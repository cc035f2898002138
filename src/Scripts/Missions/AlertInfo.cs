/*
 * Shows an alert when the player enters this trigger: the info panel opens, the game is paused by
 * setting Time.timeScale to 0, and a message is chosen from the name of the item held by the
 * ObstacleSpawning component on the same object.
 */
using TMPro;
using UnityEngine;

public class AlertInfo : MonoBehaviour
{
   [SerializeField] private GameObject infoPanel;
   [SerializeField] private TextMeshProUGUI infoText;

    private ObstacleSpawning obstacleSpawning;

    // Start is called before the first frame update
    void Start()
    {
        // The ObstacleSpawning component must sit on this same GameObject, or the name checks
        // below have nothing to read.
        obstacleSpawning = GetComponent<ObstacleSpawning>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            infoPanel.SetActive(true);

            // Nothing here restores the time scale; the panel stays up with the game frozen until
            // other code changes it.
            Time.timeScale = 0;


            // Names are compared exactly; an item whose name matches none of these keeps whatever
            // text the label already had.
            if (obstacleSpawning.spawnItem.name == "Ambulance")
            {
                infoText.text = "Crash into the Ambulance to get a Health Pickup";
            }
            else if(obstacleSpawning.spawnItem.name == "Bulldozer")
            {
                infoText.text = "Avoid Crashing into the bulldozer";
            }
            else if(obstacleSpawning.spawnItem.name == "Zebra2Lane")
            {
                infoText.text = "Hit the zebra!!!!!!";
            }
            else if(obstacleSpawning.spawnItem.name == "SupermanChase")
            {
                infoText.text = "Beware!! A rouge Superman is coming!!!";
            }
            else if(obstacleSpawning.spawnItem.name == "Alien")
            {
                infoText.text = "Hit the Alien!!!!! ";
            }
            else if(obstacleSpawning.spawnItem.name == "DeathStar")
            {
                infoText.text = "Avoid staying in the same lane when death star appears!";
            }
            else if(obstacleSpawning.spawnItem.name == "UFO")
            {
                infoText.text = "When the UFO comes, it will follow you for a certain time.....Try changing lanes to avoid getting caught!!!.";
            }
            else if(obstacleSpawning.spawnItem.name == "Tornado")
            {
                infoText.text = "Avoid the Tornadoooo!!!.";
            }
            else if(obstacleSpawning.spawnItem.name == "Mummy")
            {
                infoText.text = "Hit the mummy!!!.";
            }
            else if(obstacleSpawning.spawnItem.name == "Scorpion")
            {
                infoText.text = "Avoid Getting hit by the scorpion poision!!!.";
            }
        }
    }
}
