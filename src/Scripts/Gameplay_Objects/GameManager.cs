using UnityEngine;

// The level's manager, on the object tagged "GameManager" that also holds the Countdown, the RankManager and the music's AudioSource.
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public bool isGameOver;
    public GameObject gameOverPanel;

    private void Awake()
    {
        instance = this;
    }

    // Called when the player's car is wrecked: the race is over and the game-over view (restart / home) shows.
    public void DisplayGameOver()
    {
        isGameOver = true;
        gameOverPanel.SetActive(true);
    }
}
