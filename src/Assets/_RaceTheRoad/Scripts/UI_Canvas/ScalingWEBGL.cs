/*
 * Reads the screen size at start and compares the screen width divided by 16:9 with the screen
 * height.
 */
using UnityEngine;

public class ScalingWEBGL : MonoBehaviour
{
    void Start()
    {
        float desiredAspectRatio = 16f / 9f;
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;

        if (screenWidth / desiredAspectRatio > screenHeight)
        {
        }
    }
}
