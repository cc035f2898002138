// Stand-in for the FreeParallax asset-store component: while enabled it scrolls its child layers sideways at Speed units a second.
using UnityEngine;

public class FreeParallax : MonoBehaviour
{
    public float Speed;

    void Update()
    {
        foreach (Transform layer in transform) layer.Translate(Vector3.right * (Speed * Time.deltaTime));
    }
}
