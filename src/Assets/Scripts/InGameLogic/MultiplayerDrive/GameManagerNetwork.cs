using UnityEngine;

// The multiplayer race's manager: PlayerCar stops taking lane input once the race is over.
public class GameManagerNetwork : MonoBehaviour
{
    public static GameManagerNetwork instance;

    public bool isGameOver;

    private void Awake()
    {
        instance = this;
    }
}
