/*
 * Keeps the newest instance as a singleton that survives scene loads, and immediately destroys the
 * previous instance's object.
 */
using UnityEngine;

public class LevelUpAnimation : MonoBehaviour
{
    public static LevelUpAnimation Instance;

    private void Awake()
    {
        if (Instance != null)
        {
            DestroyImmediate(Instance.gameObject);
        }
        Instance = this;
        DontDestroyOnLoad(Instance);
    }
}
