/*
 * ScriptableObject asset holding an array of car entries, read by index and counted by array
 * length.
 */
using UnityEngine;

[CreateAssetMenu()]
public class CarDB : ScriptableObject
{
    public CarSelection[] carSelections;


    public int carCount
    {
        get
        {
            return carSelections.Length;
        }
    }

    public CarSelection GetSelectedCar(int index)
    {
        return carSelections[index];
    }

}
