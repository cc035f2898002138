/*
 * Shows the level number from New_LevelManager on start, then hides itself once MaxTimeDisplay
 * seconds of frame time have accumulated. With no manager instance, it hides immediately.
 */
using TMPro;
using UnityEngine;

public class LevelNumberDisplay : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI TMP_LevelNumber;
    [SerializeField] private GameObject Canvas;
    [SerializeField] private float MaxTimeDisplay = 3f;
    private float TimePassed = 0;

    private void Start()
    {
        if (New_LevelManager.Instance != null)
        {
            TMP_LevelNumber.text = "Level " + New_LevelManager.Instance.levelToLoad.ToString();
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        TimePassed += Time.deltaTime;
        if (TimePassed >= MaxTimeDisplay)
        {
            gameObject.SetActive(false);
        }
    }
}
