/*
 * Pushes whatever enters the rhino's trigger sideways, away from the rhino, over one second, with
 * a hit animation. isPushed blocks a second push until something leaves the trigger.
 */
using System.Collections;
using UnityEngine;

public class RhinoObstacle : MonoBehaviour
{
    private Animator animator;
    private bool isPushed;
    public float pushDistance = 1f;

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    /// <summary>
    /// Unity runs a trigger callback declared as IEnumerator as a coroutine, so the yield in the
    /// loop spreads the push over frames.
    /// </summary>
    private IEnumerator OnTriggerEnter2D(Collider2D other)
    {
        if (!isPushed)
        {
            isPushed = true;
            animator.SetTrigger("CarHit");
            Transform carTransform = other.GetComponent<Transform>();



            if (carTransform != null)
            {
                // Only the x gap is used and it is not normalised, so the push scales with how far
                // off-centre the car is. Example: a car 0.5 right of the rhino with pushDistance 1
                // moves 0.5 further right.
                Vector3 direction = new Vector3(carTransform.position.x - transform.position.x, 0, 0);
                //Push the car back
                Vector3 start = carTransform.position;
                Vector3 pushedPosition = start + (direction * pushDistance);

                float duration = 1f; // Duration of the push animation
                float elapsedTime = 0f;

                // Because the loop ends while elapsedTime is at most 1, the last frame can stop
                // just short of pushedPosition.
                while (elapsedTime <= duration)
                {
                    carTransform.position = Vector3.Lerp(start, pushedPosition, elapsedTime / duration);
                    elapsedTime += Time.deltaTime;
                    yield return null;
                }

                // Reset the rhino to its normal position

                animator.SetTrigger("Reset");
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (isPushed)
        {
            isPushed = false;
            // Also sets timeScale back to normal whenever a push ends.
            Time.timeScale = 1f;
        }
    }
}
