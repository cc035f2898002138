/*
 * Drives a speedometer needle from how far the object tagged "Player" moved since the previous
 * frame. Start and LateUpdate share lastPosition. Each LateUpdate measures the distance from it,
 * turns that distance into a speed, and stores the new position. It then rotates Needle between
 * the two configured angles.
 */
using UnityEngine;
using TMPro;
public class AnalogSpeedometer : MonoBehaviour
{
    public Rigidbody target;
    public float maxSpeed;
    public float minSpeedNeedleAngle;
    public float maxSpeedNeedleAngle;
    [SerializeField] private TMP_Text sppedText;

    [Header("UI")]
    public RectTransform Needle;

    GameObject player;
    Rigidbody2D playerrigid;
    private Vector3 lastPosition;
    private float speed;

    void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null)
        {
            lastPosition = player.transform.position;
        }
    }

    void LateUpdate()
    {
        // Keeps searching every frame until a player exists. lastPosition is reset when the player
        // is found, so the first measured distance is zero rather than the whole distance from the
        // origin.
        if (player == null)
        {
            player = GameObject.FindGameObjectWithTag("Player");
            if (player != null)
            {
                lastPosition = player.transform.position;
            }
        }
        if (player == null)
        {
            return;
        }

        float distanceMoved = Vector3.Distance(player.transform.position, lastPosition); // Calculate the distance moved since the last frame
        // Example: moving 0.5 units in a 0.02 s frame gives 0.5 / 0.02 * 9 = 225.
        speed = Time.deltaTime > 0f ? (distanceMoved / Time.deltaTime) * 9f : 0f; // Calculate the speed of the player based on the distance moved and the frame's time (none while paused)
        lastPosition = player.transform.position;

        if (Needle != null)
        {
            // Mathf.Lerp clamps speed / maxSpeed to 0..1, so speeds above maxSpeed pin the needle
            // at maxSpeedNeedleAngle. For example, speed 225 with maxSpeed 450 lands halfway
            // between the two angles.
            Needle.localEulerAngles = new Vector3(0, 0, Mathf.Lerp(minSpeedNeedleAngle, maxSpeedNeedleAngle, speed / maxSpeed));
        }
    }
}
