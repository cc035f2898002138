/*
 * Wires the start button to open the garage canvas through New_CanvasManager's shared instance.
 * The listener added in Awake is removed again in OnDestroy.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class StartScreen : MonoBehaviour
{
    [SerializeField]
    private Button startButton;

    private void Awake()
    {
        startButton.onClick.AddListener(LoadMainMenu);
    }

    private void OnDestroy()
    {
        startButton.onClick.RemoveListener(LoadMainMenu);
    }

    private void LoadMainMenu()
    {
        New_CanvasManager.instance.GarageCanvas(true);
    }
}
