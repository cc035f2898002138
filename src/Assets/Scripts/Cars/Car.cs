/*
 * Serializable record of a car: names and id, icon and card sprites, class, category, NFT id,
 * level, ownership and selection flags, addressable references to player and AI objects, and
 * per-level stats.
 */
using UnityEngine;

[System.Serializable]
public class Car
{
    public string carName;
    public string id;

    public CarName CarName;
    public Sprite carIcon;
    public Sprite carCard;
    public CarClass carClass;
    public CarCategory carType;

    public int nftId;

    public int CarLevel;

    public bool aiLoaded;
    public bool Owned;

    public bool SelectedCar;
    public UnityEngine.AddressableAssets.AssetReferenceGameObject playerCar;
    public UnityEngine.AddressableAssets.AssetReference aiCar;

    public CarstatsHolder carstatsHolder;



}
