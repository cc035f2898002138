/*
 * Handles a pickup box that a player or enemy car can drive into. On contact it picks a random
 * power-up from the shared list, re-parents itself under that car and hides its own visuals, so it
 * travels with the car as the held power-up. For the player it also shows the power-up icon in a
 * UI image found by tag; for an enemy it copies the power-up onto the AI car. UsePowerUp later
 * dispatches on the power-up name to the matching PlayerCar action and then destroys the box. Each
 * car's hasPowerUp flag stops it from collecting a second box.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

public class PickupBox : MonoBehaviour
{
    public PowerUpList powerUpList;  // Reference to the new PowerUpList ScriptableObject
    GameObject playerCar;
    private const string PlayerCarTag = "Player";
    private const string EnemyTag = "Enemy";
    

    AudioSource audioSource;

    [HideInInspector] public PowerUp powerUp;

    [SerializeField] private GameObject powerupSprite;

    [SerializeField] private SpriteRenderer boxSprite;
    [SerializeField] private SpriteRenderer portalSprite;
    [SerializeField] private GameObject ring;

    /// <summary>
    /// The tag lookup for the UI image runs this many seconds after Start, so a player who hits the
    /// box sooner uses the Inspector-assigned powerupSprite.
    /// </summary>
    private const float Delay = 8f;
    private const float DestroyDelay = 7f;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        StartCoroutine(FindPowerupSprite());
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag(PlayerCarTag))
        {
            HandlePlayerCollision(other);
        }
        else if (other.CompareTag(EnemyTag))
        {
            HandleEnemyCollision(other);
        }
    }

    private void HandlePlayerCollision(Collider2D other)
    {
        PlayerCar playerCar = other.GetComponent<PlayerCar>();
        // A car already holding a power-up ignores the box, which stays in place for other cars.
        if (playerCar == null || playerCar.hasPowerUp) return;

        AssignRandomPowerUp();
        powerupSprite.GetComponent<Image>().enabled = true;
        powerupSprite.GetComponent<Image>().sprite = powerUp.powerUpIcon;
        AttachToCar(other.transform);
        audioSource.Play();
        playerCar.hasPowerUp = true;
        DisableVisuals();
         playerCar.PlayPowerPickupEffect();
    }

    private void HandleEnemyCollision(Collider2D other)
    {
        AICar enemyCar = other.GetComponent<AICar>();
        if (enemyCar == null || enemyCar.hasPowerUp) return;

        AssignRandomPowerUp();
        AttachToCar(other.transform);
        enemyCar.powerUp = powerUp;
        enemyCar.hasPowerUp = true ;
        DisableVisuals();
    }

    private void AssignRandomPowerUp()
    {
        // Every index is possible because the upper bound is excluded; with an empty list, Range
        // returns 0 and the index is out of range.
        int randomIndex = UnityEngine.Random.Range(0, powerUpList.powerUps.Length);
        powerUp = powerUpList.powerUps[randomIndex];
    }

    private void AttachToCar(Transform carTransform)
    {
        transform.SetParent(carTransform);
        // Disabling the collider stops the box from triggering again while it rides on the car.
        GetComponent<BoxCollider2D>().enabled = false;
    }

    private void DisableVisuals()
    {
        boxSprite.enabled = false;
        ring.SetActive(false);
        portalSprite.enabled = false;
    }

    IEnumerator FindPowerupSprite()
    {
        yield return new WaitForSeconds(Delay);
        powerupSprite = GameObject.FindGameObjectWithTag("Power Up Sprite");
    }

    IEnumerator DestroyPickup()
    {
        yield return new WaitForSeconds(DestroyDelay);
        Destroy(gameObject); 
    }

    public void DisablePickup()
    {
        StartCoroutine(DestroyPickup());
    }

    public void UsePowerUp()
    {

        if (powerUp == null) return;

        // The holder is read from the parent that AttachToCar set, at the moment of use.
        playerCar = transform.parent.gameObject;

        if (playerCar == null) return;

        PlayerCar carController = playerCar.GetComponent<PlayerCar>();
        if (carController == null) return;

        // Names must match the asset's powerUpName exactly; a name with no case performs no action
        // but the box is still consumed.
        switch (powerUp.powerUpName)
        {
            case "Nitro Boost":
                carController.CarBoost();
                break;

            case "Rocket Weapon":
                carController.ShootRocket();
                // Only the rocket branch clears hasPowerUp in this method.
                carController.hasPowerUp = false;
                break;

            case "Shield":
                carController.ActivateShield();
                break;

            case "Grease":
                carController.SpillGrease();
                break;

            case "ElectricBall":
                carController.DropElectricBall();
                break;

            case "Bomb":
                carController.DropBomb();
                break;
        }

        DisablePowerUpSpriteAndDestroy();
    }
    private void DisablePowerUpSpriteAndDestroy()
    {
        powerupSprite.GetComponent<Image>().enabled = false;
        Destroy(gameObject);
    }
}
