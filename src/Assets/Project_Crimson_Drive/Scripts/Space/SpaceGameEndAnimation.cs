/*
 * Runs the UFO that ends the space level. Update starts a FindPlayerCar and a PickupPlayerCar
 * coroutine each frame and moves the UFO toward the car. For followTime seconds the UFO eases
 * toward a point horizontalOffset from the car, following its y only while the car is not changing
 * lanes. After that, a car that stays in its lane is multiplied by speedModifier each time a
 * PickupPlayerCar runs. Otherwise its speed is reset to MaxSpeed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpaceGameEndAnimation : MonoBehaviour
{

    [SerializeField] private float speedModifier = 0.75f;

    [Header("UFO Variables")]
    [SerializeField] private float moveSpeed;
    [SerializeField] private float followTime;
    [SerializeField] private float damageDuration;
    [SerializeField] private float horizontalOffset;
    float timer;
    public bool playercarPickup = false;
    Vector3 velocity;
    GameObject playerCar;
    private Animator animator;
    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        StartCoroutine(FindPlayerCar());
        FollowPlayer();
        StartCoroutine(PickupPlayerCar());
    }


    private IEnumerator FindPlayerCar()
    {
        if (playerCar == null)
        {
            // Each frame without a car starts another of these waits, so the car is found about 2
            // s after the first frame.
            yield return new WaitForSeconds(2f);
            playerCar = GameObject.FindGameObjectWithTag("Player");
        }

    }

    private void FollowPlayer()
    {
        if (playerCar != null)
        {
            Debug.Log("level Ender Started");
            playerCar.GetComponent<PlayerCar>().levelEndStarted = true;
            if (timer < followTime && playercarPickup == false)

            {
                animator.SetTrigger("Chase");
                // The Lerp factor grows with elapsed time. Example: with followTime 2, at timer 1
                // the UFO moves halfway to the target that frame, and near the end it almost
                // reaches it.
                float t = timer / followTime;
                Vector3 targetPosition;


                if (playerCar.GetComponent<PlayerCar>().hasLaneChanged)

                {
                    // During a lane change the UFO keeps its own y and only follows the car's x.
                    targetPosition = new Vector3(playerCar.transform.position.x + horizontalOffset, transform.position.y, transform.position.z);
                }

                else
                {
                    targetPosition = new Vector3(playerCar.transform.position.x + horizontalOffset, playerCar.transform.position.y, transform.position.z);

                }

                transform.position = Vector3.Lerp(transform.position, targetPosition, t);
                timer += Time.deltaTime;
                animator.SetTrigger("EnableBeam");

            }
        }
    }

    private IEnumerator PickupPlayerCar()
    {
        yield return null;

        if (playerCar != null)
        {
            if (timer > followTime && !(playerCar.GetComponent<PlayerCar>().hasLaneChanged))
            {
                // Applied once per coroutine, one frame after it starts. Example: speed 10 with
                // modifier 0.75 becomes 7.5, then 5.625 the next frame, so the car slows quickly.
                playerCar.GetComponent<PlayerCar>().CurrentCarSpeed = playerCar.GetComponent<PlayerCar>().CurrentCarSpeed * speedModifier;

            }


            else
            {
                playerCar.GetComponent<PlayerCar>().CurrentCarSpeed = playerCar.GetComponent<PlayerCar>().MaxSpeed;
            }

            StopCoroutine(FindPlayerCar());
        }
    }
}
