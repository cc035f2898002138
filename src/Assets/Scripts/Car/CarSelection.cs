/*
 * Serializable record of a car's display name, icon and prefab, stored in CarDB.
 */
using UnityEngine;

[System.Serializable]
public class CarSelection
{
    public string carName;
    public Sprite carIcon;
    public GameObject carPrefab;

}
