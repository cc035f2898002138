/*
 * Game-over panel actions: restart through New_LevelManager, return to the Home scene, or deduct
 * fuel through GameDataManager.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOver : MonoBehaviour
{
    [SerializeField] Button restartBtn;
    [SerializeField] Button menuBtn;
    [SerializeField] GameObject gameoverPanel;

    public void RestartGame()
    {
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.Event_Restart();
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }

        // Sets timeScale to 1 whether or not the restart call was made, so play resumes at normal
        // speed.
        Time.timeScale = 1f;
    }

    public void LoadMenu()
    {
        SceneManager.LoadSceneAsync("Home").completed += OnMenuLoaded;
        Time.timeScale = 1f;

    }
    void OnMenuLoaded(AsyncOperation asyncOperation)
    {
        // Unity treats a destroyed object as null, so if the panel was destroyed along with the
        // old scene this callback does nothing.
        if (gameoverPanel == null)
        {
            return;
        }
        
        gameoverPanel.SetActive(false);
    }

    public void FuelDeduct()
    {
        GameDataManager.instance.DeductFuel();
    }
}
