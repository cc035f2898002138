/*
 * Asset holding one power-up's display name, icon and active flag.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Power Up", fileName = "Collectable")]
public class PowerUp : ScriptableObject
{
    public string powerUpName;
    public Sprite powerUpIcon;
    public bool isActive;
}
