using UnityEngine;

[ExecuteInEditMode]
public class RoadGenerator : MonoBehaviour
{
    public GameObject desertRoad1;
    public GameObject desertRoad2;

    /// <summary>
    /// With the default length of 10, segments start at 0, 10, … up to 1610, covering x from 0 to
    /// 1620.
    /// </summary>
    public int totalRoadSegments =162;
    public float roadLength = 10f; // Total length of each road segment in Unity units

    public void GenerateRoad()
    {
        // Clear existing road segments
        ClearRoad();

        // Generate the road segments
        for (int i = 0; i < totalRoadSegments; i++)
        {
            GameObject roadSegment;

            // Alternate between desertRoad and desertRoad2
            if (i % 2 == 0)
            {
                roadSegment = Instantiate(desertRoad1);
            }
            else
            {
                roadSegment = Instantiate(desertRoad2);
            }

            // Set the position of the road segment
            roadSegment.transform.position = new Vector3(i * roadLength, 0f, 0f);

            // Set the parent of the road segment as the generated road object
            roadSegment.transform.parent = transform;
        }
    }

    public void ClearRoad()
    {
        // Remove all child objects (road segments)
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(i).gameObject);
        }
    }
}
