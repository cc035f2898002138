/*
 * Restarts one animation state from its beginning every replayInterval seconds while the object
 * stays active. It falls back to this object's Animator when none is assigned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TrafficAttackController : MonoBehaviour
{
    public Animator animator;
    public string animationClipName;
    public float replayInterval = 1f;

    void Start()
    {
        
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        StartCoroutine(ReplayAnimationCoroutine());
    }

    IEnumerator ReplayAnimationCoroutine()
    {
        while (true)
        {
            yield return new WaitForSeconds(replayInterval);
            // Playing on layer 0 at normalized time 0 forces the clip back to its first frame even
            // if it is still running.
            animator.Play(animationClipName, 0, 0f);
        }
    }
}
