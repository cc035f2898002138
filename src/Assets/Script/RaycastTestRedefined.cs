using UnityEngine;

public class RaycastTestRedefined : MonoBehaviour
{
    public Transform[] raycastOrigins;  // Ensure this is assigned with all the lane offset positions

    public float maxDistance = 100f;    // Max distance to raycast
    public string[] ignoreTags = new string[] { "NPC", "AI", "Player" };
    private RaycastHit hit;
    public int LaneNumber;

    void Update()
    {
        // Loop through each raycast origin (lane position)
        for (int i = 0; i < raycastOrigins.Length; i++)
        {
            if (Physics2D.Raycast(raycastOrigins[i].position, Vector2.right, maxDistance))
            {
                RaycastHit2D hit = Physics2D.Raycast(raycastOrigins[i].position, Vector2.right, maxDistance);
                // Unlike RaycastTest, a lane is chosen only when its ray hits something whose tag
                // is not listed; lanes with no hit are skipped.
                if (System.Array.IndexOf(ignoreTags, hit.collider.tag) != -1)
                {   }
                else
                {
                    Debug.DrawRay(raycastOrigins[i].position, Vector2.right * maxDistance, Color.green, 1f);
                    // If no lane qualifies, LaneNumber keeps last frame's value.
                    LaneNumber = i;
                    // Stop at the first hit whose tag is not ignored
                    break;
                }
                
            }
            
            
        }
    }
}
