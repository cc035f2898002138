/*
 * Keeps one persistent game manager: the first instance stored in Awake survives scene loads, and
 * any later copy destroys its own GameObject. LoadingChapters pairs a WorldType with its level
 * asset.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using System;
using UnityEngine.SceneManagement;
using static CarDetails;


public class New_GameManager : MonoBehaviour
{
    #region SINGLETON PATTERN
    public static New_GameManager instance;
    #endregion

    #region VARIABLES

    [Header("Player")]
    public GameObject selectedCar;
    public CarCategory PlayerCarType;
    public CarClass PlayerClass;
    private int selectedOption = 0;
    private AudioManager audioManager;
    [Header("Game")]
    public bool isGameOver;

    #endregion

    #region SINGLETON FUNCTION
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            return;
        }
        Destroy(gameObject);
    }
    #endregion
}
/// <summary>
/// Serializable so Unity can store these pairs as fields and show them in the Inspector.
/// </summary>
[System.Serializable]
public class LoadingChapters {
    public WorldType chapterName;
    public LevelScriptableobject Chapter;
}
