/*
 * Keeps the camera at a fixed x offset from the tagged player and eases its height toward the car
 * within a clamped range.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject followTransform;
    [SerializeField] private float minoffset;
    [SerializeField] private float maxoffset;
    [SerializeField] private float carHeightOffset;

    public float offset;

    // Update is called once per frame
    void Update()
    {
        followTransform = GameObject.FindGameObjectWithTag("Player");
    }

    private void LateUpdate()
    {
        if (followTransform != null)
        {
            // Y covers deltaTime*2 of the gap per frame (0.04 at 50 fps), then is clamped to
            // minoffset..maxoffset.
            transform.position = new Vector3(followTransform.transform.position.x + offset, Mathf.Clamp(Mathf.Lerp(transform.position.y, followTransform.transform.position.y + carHeightOffset, Time.deltaTime * 2f), minoffset, maxoffset), transform.position.z);

        }
    }
}
