using UnityEngine;

public class BridgeTrackGenerator : MonoBehaviour
{
    public float yPosition = -2.88f; // The Y position of the GameObject relative to the camera
    public float trackLength; // Length of the track in Unity units
    public float trackHeight; // Height of the track in Unity units

    public GameObject startingTrackPrefab; // Prefab for the starting track
    public GameObject straightTrackPrefab; // Prefab for the straight track
    public GameObject smallBridgePrefab; // Prefab for the small bridge
    public GameObject bigBridgePrefab; // Prefab for the big bridge
    public GameObject endingTrackPrefab; // Prefab for the ending track

    private void Start()
    {
        Vector2 spawnPosition = new Vector2(0f, yPosition);

        Instantiate(startingTrackPrefab, spawnPosition, Quaternion.identity);

        // The start piece's pivot sits at x 0. The cursor moves one full sprite width past it, and
        // middle pieces are then centred using half-width steps.
        spawnPosition.x += startingTrackPrefab.GetComponentInChildren<SpriteRenderer>().bounds.size.x;

        // Cache the length of the ending track prefab
        float endingTrackLength = endingTrackPrefab.GetComponentInChildren<SpriteRenderer>().bounds.size.x;

        // This is the length left for middle pieces. For example, trackLength 100 with a 10-wide
        // start and an 8-wide end leaves 82.
        float currentTrackLength = trackLength - spawnPosition.x - endingTrackLength;
        // If trackLength does not exceed the start and end widths, no middle pieces are spawned.
        while (currentTrackLength > 0)
        {
            // The integer Range excludes its upper bound, so trackType is 1, 2 or 3.
            int trackType = UnityEngine.Random.Range(1, 4);

            float segmentLength;
            GameObject segmentPrefab;

            if (trackType == 1)
            {
                segmentPrefab = straightTrackPrefab;
            }
            else if (trackType == 2)
            {
                segmentPrefab = smallBridgePrefab;
            }
            else
            {
                segmentPrefab = bigBridgePrefab;
            }

            segmentLength = segmentPrefab.GetComponentInChildren<SpriteRenderer>().bounds.size.x;

            // The last piece's step is clamped to the remaining length so the loop ends exactly.
            // Only the spacing shrinks; the prefab keeps its full size.
            segmentLength = Mathf.Min(segmentLength, currentTrackLength);

            float halfSegmentLength = segmentLength / 2f;

            spawnPosition.x += halfSegmentLength;

            spawnPosition.y = yPosition;

            Instantiate(segmentPrefab, spawnPosition, Quaternion.identity);

            spawnPosition.x += halfSegmentLength;

            currentTrackLength -= segmentLength;
        }

        // The ending piece goes at the cursor, which is the right edge of the last middle step.
        Instantiate(endingTrackPrefab, spawnPosition, Quaternion.identity);
    }
}
