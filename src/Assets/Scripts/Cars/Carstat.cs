/*
 * Serializable stat values for one car level, matching the CarStats component's fields and adding
 * the price of upgrading.
 */
using UnityEngine;

[System.Serializable]
public class Carstat
{
    public float PriceToUpgrade;

    public float maxHealth;

    public float topSpeed;

    public float accleration;

    public float acclerationTime;
    public float DeacclerationTime;

    public float handling;

    public float nitro;

    public float ObstacleDodgeProbability;

    public float PowerUseProbability;

}
