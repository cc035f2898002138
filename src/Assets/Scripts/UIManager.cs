/*
 * Scene navigation helpers that load a scene by name, load the build index after the active scene,
 * or quit the application.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UIManager : MonoBehaviour
{
    public void LoadScene(string sceneName)
    {
        SceneManager.LoadSceneAsync(sceneName);
    }

    public void LoadNextScene()
    {
        // Loads asynchronously by build order, so from build index 2 this loads index 3.
        SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex + 1);
    }

    public void QuitGame()
    {
        Application.Quit();
    }
}
