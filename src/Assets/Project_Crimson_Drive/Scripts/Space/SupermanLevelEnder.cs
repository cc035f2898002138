/*
 * Controls the flying chaser that ends the city level. Start plays looping flight audio and marks
 * the car's level end as started. Until HitCar is set, Update moves this object right at moveSpeed
 * and eases ChaseSupermanChase to a point behind the car. Once HitCar is set, it eases it under
 * the car instead. A player touch plays the hit with brief half-speed time, then turns on
 * ChaseSupermanChase 3 seconds later. ShadowTracer sets HitCar and smoothTime, calls
 * PlayAttackSound and can disable this component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SupermanLevelEnder : MonoBehaviour
{

    [SerializeField] private GameObject shadow;
    [SerializeField] private GameObject playerCar;
    [Header("SuperMan Chase Variables")]
    [SerializeField] private float followTime;
    public float timer;
    public GameObject ChaseSupermanChase;
    public bool chaseActivated;

    [Header("Audio Variables")]
    AudioSource audioSource;
    public AudioClip flyingAudio;
    public AudioClip hitAudio;
    public AudioClip attackAudio;

    public bool HitCar = false;



    private readonly string PlayerTag = "Player";
    private static readonly int CarHit = Animator.StringToHash("CarHit");
    private Animator animator;
    public float moveSpeed;
    public float smoothTime = 0.3f;

    private Vector3 velocity = Vector3.zero;
    private Vector3 targetPosition1;
    private bool isDiving = false;
    private float diveTimer = 0f;
    /// <summary>
    /// Stays 0, so the first DiveAttack call already meets its check and clears isDiving in the
    /// same frame it was set.
    /// </summary>
    private float nextDiveTime = 0f;
    public GameObject ShadowObject;
    void Start()
    {



        if (playerCar == null)
        {
            playerCar = GameObject.FindGameObjectWithTag(PlayerTag);
        }

        audioSource = GetComponent<AudioSource>();
        audioSource.clip = flyingAudio;
        audioSource.loop = true;
        audioSource.Play();

        animator = GetComponent<Animator>();

        Debug.Log("level ender started");
        // Fails with an exception if no object tagged Player is found, since playerCar is used
        // without a null check here.
        playerCar.GetComponent<PlayerCar>().levelEndStarted = true;
    }

    void Update()
    {
        if (playerCar != null)
        {
            if (HitCar == false)
            {
                ChasePlayer();

                if (isDiving)
                {
                    DiveAttack();
                }
            }

            else
            {
                // Holds ChaseSupermanChase 1 unit behind and 1.5 below the car, at half smoothTime
                // for a tighter follow.
                targetPosition1 = new Vector3(playerCar.transform.position.x - 1, playerCar.transform.position.y - 1.5f, ChaseSupermanChase.transform.position.z);
                ChaseSupermanChase.transform.position = Vector3.SmoothDamp(ChaseSupermanChase.transform.position, targetPosition1, ref velocity, smoothTime * 0.5f);


            }


        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag(PlayerTag))
        {
            audioSource.loop = false;
            // Half-speed time makes the 0.3 s wait in DestroyGameObject about 0.6 s of real time.
            Time.timeScale = 0.5f;
            animator.SetTrigger(CarHit);
            audioSource.clip = hitAudio;
            audioSource.Play();
            // Turning off the collider makes the hit happen only once.
            GetComponent<BoxCollider2D>().enabled = false;

            StartCoroutine(DestroyGameObject());
        }


    }
    private IEnumerator DestroyGameObject()
    {
        yield return new WaitForSeconds(0.3f);
        Time.timeScale = 1;
        yield return new WaitForSeconds(3f);
        ChaseSupermanChase.SetActive(true);
    }

    private void ChasePlayer()
    {

        transform.Translate(Vector3.right * moveSpeed * Time.deltaTime);

        // The target's y is this object's own y plus 1.5, while x tracks 2.5 behind the car.
        Vector3 targetPosition1 = new Vector3(playerCar.transform.position.x - 2.5f, transform.position.y + 1.5f, transform.position.z);
        ChaseSupermanChase.transform.position = Vector3.SmoothDamp(ChaseSupermanChase.transform.position, targetPosition1, ref velocity, smoothTime);


        timer += Time.deltaTime;

        // Example: with followTime 3, isDiving is set every 3 s of chasing, and the timer restarts
        // from 0 each time.
        if (timer >= followTime)
        {

            timer = 0;
            isDiving = true;
        }
    }

    private void DiveAttack()
    {
        diveTimer += Time.deltaTime;
        if (diveTimer >= nextDiveTime)
        {
            isDiving = false;
            diveTimer = 0f;

        }

    }

    /// <summary>
    /// Replaces the clip; looping is left as it is, so this loops if the flying clip was still
    /// looping.
    /// </summary>
    public void PlayAttackSound()
    {
        audioSource.clip = attackAudio;
        audioSource.Play();
    }


}
