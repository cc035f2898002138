/*
 * Serializable description of an AI car: its name, object, class and category, a loaded flag, and
 * six Carstat fields, one per level.
 */
using UnityEngine;

[System.Serializable]
public class AiList
{
    public CarName CarName;
    public string carName;

    public GameObject carObj;

    public CarClass carClass;
    public CarCategory carType;

    public bool loaded;

    public Carstat Level1;
    public Carstat Level2;
    public Carstat Level3;
    public Carstat Level4;
    public Carstat Level5;
    public Carstat Level6;
}
