/*
 * Manages loading screens on one canvas that persists across scenes. The first instance survives
 * scene loads, and later copies destroy their own object in Awake. Each enable method first hides
 * every object in AllLoadingScreens and then shows its own screen, so only that screen stays
 * visible when both screens are listed there.
 */
using UnityEngine;

public class LoadingCanvas : MonoBehaviour
{
  public static LoadingCanvas Instance;
    [SerializeField] private GameObject UpgradeLoadingScereen;
    [SerializeField] private GameObject UpgradeLoadingScereenPiston;
    [SerializeField] private GameObject[] AllLoadingScreens;

    void Awake()
    {
        if(Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            DestroyImmediate(this.gameObject);
        }
    }

    public void EnableGearLoadingScreen()
    {
        DisableAllLoadingScreens();
        UpgradeLoadingScereen.SetActive(true);
    }
    public void EnableGearLoadingScreenPiston()
    {
        DisableAllLoadingScreens();
        UpgradeLoadingScereenPiston.SetActive(true);
    }


    public void DisableAllLoadingScreens()
    {
        if (AllLoadingScreens.Length > 0)
        {
            foreach (var obj in AllLoadingScreens)
            {
                obj.SetActive(false);
            }
        }

    }
}
