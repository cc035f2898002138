/*
 * Holds lane Transforms assigned in the Inspector and has no logic.
 */
using UnityEngine;

public class Lane: MonoBehaviour
{
    public Transform [] laneposition;
}
