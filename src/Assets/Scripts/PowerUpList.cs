using UnityEngine;

[CreateAssetMenu(fileName = "PowerUpList", menuName = "Power Up/List", order = 2)]
public class PowerUpList : ScriptableObject
{
    /// <summary>
    /// PickupBox draws uniformly from this array, so it must not be empty.
    /// </summary>
    public PowerUp[] powerUps;  // Array to hold all the power-ups
}
