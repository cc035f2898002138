/// <summary>
/// Serializable shapes for a reply listing owned cars with uid, level and nft id.
/// </summary>
[System.Serializable]
public class NftCar
{
    public string car_uid;
    public int car_level;
    public int nft_id;
}

[System.Serializable]
public class NftCars
{
    public int status;
    public bool success;
    public NftCar[] user_owned_cars;
}
