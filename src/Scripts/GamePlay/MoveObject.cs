/*
 * Moves this object back and forth between point1 and point2, with each leg taking 1/speed
 * seconds.
 */
using UnityEngine;

public class MoveObject : MonoBehaviour
{
    public Transform point1;
    public Transform point2;
    public float speed = 2f;

    private bool movingTowardsPoint2 = true;

    private float t;

    // Update is called once per frame
    void Update()
    {
        t += Time.deltaTime * speed;

        if (movingTowardsPoint2)
        {
            transform.position = Vector3.Lerp(point1.position, point2.position, t);
            if (t >= 1f)
            {
                // Any overshoot past 1 is dropped. Lerp clamps t, so the final frame of a leg
                // lands exactly on the endpoint.
                t = 0f;
                movingTowardsPoint2 = false;
            }
        }
        else
        {
            transform.position = Vector3.Lerp(point2.position, point1.position, t);
            if (t >= 1f)
            {
                t = 0f;
                movingTowardsPoint2 = true;
            }
        }
    }
}
