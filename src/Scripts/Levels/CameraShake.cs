/*
 * Shakes the assigned camera by jittering its position each frame around where it stood when Shake
 * was called, then puts it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraShake : MonoBehaviour
{
    private Vector3 cameraInitialPosition;
    public Camera mainCamera;
    private Coroutine shakeCoroutine; // Tracks the running coroutine

    public void Shake(float magnitude, float duration)
    {
        // A running shake is stopped and the camera reset first, so the new base position does not
        // include a leftover offset.
        if (shakeCoroutine != null)
        {
            StopCoroutine(shakeCoroutine);
            mainCamera.transform.position = cameraInitialPosition;
        }

        cameraInitialPosition = mainCamera.transform.position;
        shakeCoroutine = StartCoroutine(ShakeCoroutine(magnitude, duration));
    }

    private IEnumerator ShakeCoroutine(float magnitude, float duration)
    {
        float elapsed = 0f;
        while (elapsed < duration)
        {
            // Each axis moves independently by up to ±magnitude per frame.
            float xOffset = UnityEngine.Random.Range(-1f, 1f) * magnitude;
            float yOffset = UnityEngine.Random.Range(-1f, 1f) * magnitude;

            mainCamera.transform.position = cameraInitialPosition + new Vector3(xOffset, yOffset, 0);

            elapsed += Time.deltaTime;
            yield return null;
        }

        mainCamera.transform.position = cameraInitialPosition;
    }
}
