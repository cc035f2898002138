/*
 * After delay seconds, sets the Animator's LoopTiming float to 7. animator is assigned in Update,
 * which runs before the coroutine resumes from its wait.
 */
using UnityEngine;
using System.Collections;

public class TrafficController : MonoBehaviour
{
    public GameObject traffic1;
    private Animator animator;
    public float delay;

    private void Start()
    {
        StartCoroutine(EnableTraffic2());

    }
    private void Update()
    {
        animator = GetComponent<Animator>();
    }
    IEnumerator EnableTraffic2()
    {
        yield return new WaitForSeconds(delay);
        animator.SetFloat("LoopTiming", 7);

    }
}
