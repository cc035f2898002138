using UnityEngine;

public class RaycastTest : MonoBehaviour
{
    public Transform[] raycastOrigins;  // Ensure this is assigned with all the lane offset positions
    public LayerMask ignoreRaycastLayer;
    public float maxDistance = 100f;    // Max distance to raycast

    private RaycastHit hit;
    public int LaneNumber;

    void Update()
    {
        // Loop through each raycast origin (lane position)
        for (int i = 0; i < raycastOrigins.Length; i++)
        {
            // A lane is skipped only when its ray hits one of the four listed tags; a miss or any
            // other tag selects it.
            if (Physics2D.Raycast(raycastOrigins[i].position, Vector2.right, maxDistance))
            {
                RaycastHit2D hit = Physics2D.Raycast(raycastOrigins[i].position, Vector2.right, maxDistance);
                if (hit.collider.tag == "NPC" || hit.collider.tag == "RoadBlock" || hit.collider.tag == "SOBSLane 0" || hit.collider.tag == "SOBSLane 1") { continue; }
            }
            Debug.DrawRay(raycastOrigins[i].position, Vector2.right * maxDistance, Color.green, 1f);
            // If every lane is blocked, LaneNumber keeps its previous value.
            LaneNumber = i;
            // Stop at the first lane that is not blocked
            break;
        }
    }
}
