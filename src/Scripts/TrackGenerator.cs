using UnityEngine;

/// <summary>
/// Places a start line at x 0, trackLength straight segments, then a finish line, all at height
/// trackYOffset.
/// </summary>
public class TrackGenerator : MonoBehaviour
{
    public float trackSegmentWidth = 10f; // Width of a track segment
    public int trackLength = 10; // Number of track segments
    public float trackYOffset = -1f; // Offset to lower the track

    public string straightTrackPrefab1Path; // Path to the first straight track prefab in the Resources folder
    public string straightTrackPrefab2Path; // Path to the second straight track prefab in the Resources folder
    public string startLinePrefabPath; // Path to the start line prefab in the Resources folder
    public string finishLinePrefabPath; // Path to the finish line prefab in the Resources folder

    private void Start()
    {
        GenerateTrack();
    }

    private void GenerateTrack()
    {
        // Load the prefabs from the specified paths
        GameObject straightTrackPrefab1 = LoadPrefab(straightTrackPrefab1Path);
        GameObject straightTrackPrefab2 = LoadPrefab(straightTrackPrefab2Path);
        GameObject startLinePrefab = LoadPrefab(startLinePrefabPath);
        GameObject finishLinePrefab = LoadPrefab(finishLinePrefabPath);

        // Generate the start line segment
        GameObject startLine = Instantiate(startLinePrefab, transform);
        // Set after parenting, so this is a world position whatever the generator's own transform
        // is.
        startLine.transform.position = new Vector3(0f, trackYOffset, 0f); // Apply the Y offset

        // Generate the main track segments
        for (int i = 0; i < trackLength; i++)
        {
            GameObject segment;

            // Alternate between two straight track prefabs
            if (i % 2 == 0)
            {
                segment = straightTrackPrefab1;
            }
            else
            {
                segment = straightTrackPrefab2;
            }

            GameObject newSegment = Instantiate(segment, transform);

            // Adjust the gap between segments using trackSegmentWidth
            float xPos = (i + 1) * trackSegmentWidth;

            newSegment.transform.position = new Vector3(xPos, trackYOffset, 0f); // Apply the Y offset
        }

        // Generate the finish line segment
        GameObject finishLine = Instantiate(finishLinePrefab, transform);

        // Adjust the position of the finish line segment using trackSegmentWidth
        float finishLineX = (trackLength + 1) * trackSegmentWidth;
        finishLine.transform.position = new Vector3(finishLineX, trackYOffset, 0f); // Apply the Y offset
    }

    private GameObject LoadPrefab(string path)
    {
        // Load the prefab from the specified path in the Resources folder
        GameObject prefab = Resources.Load<GameObject>(path);

        // Verify that the prefab was successfully loaded
        if (prefab == null)
        {
            // Only logs; the null is returned, and Instantiate on it then throws.
            Debug.LogError("Failed to load prefab from Resources: " + path);
        }

        return prefab;
    }
}
