/*
 * Component holding one car's stat values; CarManager divides topSpeed, accleration, handling and
 * maxHealth by 100 to size its stat bars.
 */
using UnityEngine;

public class CarStats : MonoBehaviour
{
    public float maxHealth;

    public float topSpeed;

    public float accleration;

    public float acclerationTime;
    public float DeacclerationTime;

    public float handling;

    [Range(0f,100f)] public float nitro;

    public float ObstacleDodgeProbability;

    public float PowerUseProbability;
}
