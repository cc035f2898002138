/*
 * Serializable wrapper grouping a car's per-level Carstat entries into one array.
 */
using UnityEngine;

[System.Serializable]
public class CarstatsHolder
{
    public Carstat[] level;
}
