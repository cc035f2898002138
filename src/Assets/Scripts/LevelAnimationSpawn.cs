/*
 * When the player enters this trigger, it shows an alert object, plays the attached sound and
 * hides the alert again two seconds later.
 */
using System.Collections;
using UnityEngine;

public class LevelAnimationSpawn : MonoBehaviour
{
    [SerializeField] private Transform spawnPoints;
    [SerializeField] private GameObject spawnItem;

    private AudioSource audioSource;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            SpawnAlert();
        }
    }
    void SpawnAlert()
    {
        spawnItem.SetActive(true);
        audioSource.Play();
        // Each entry starts its own timer, so an earlier timer can hide the alert during a later
        // entry's two seconds.
        StartCoroutine(HideSpawnItemAfterDelay());
       
    }
     IEnumerator HideSpawnItemAfterDelay()
    {
        yield return new WaitForSeconds(2);
        spawnItem.SetActive(false);
    }

}
