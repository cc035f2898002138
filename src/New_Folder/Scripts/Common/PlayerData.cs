using UnityEngine;


[System.Serializable]
public class PlayerData_Req
{
    // Define the class properties to match the JSON output.
    public int status;
    public bool success;
    public string message;
    public PlayerData data;
    /// <summary>
    /// The token arrives next to the player data, not inside it.
    /// </summary>
    public string access_token;
}
