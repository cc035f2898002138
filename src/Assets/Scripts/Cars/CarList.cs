/*
 * Serializable entry pairing a car's name, icon and scene object with an addressable reference,
 * plus its class, category and six Carstat fields, one per level.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[System.Serializable]
public class CarList
{
    public CarName CarName;
    public string carName;
    public Sprite carIcon;
    public GameObject carObj;

    public AssetReferenceGameObject Car;

    public CarClass carClass;
    public CarCategory carType;

    public Carstat Level1;
    public Carstat Level2;
    public Carstat Level3;
    public Carstat Level4;
    public Carstat Level5;
    public Carstat Level6;
}
