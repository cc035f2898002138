using UnityEngine;

// The UI kept across scenes; GameDataManager.RefreshUI has it redraw the profile header from the player's data.
public class PersistentUI : MonoBehaviour
{
    public static PersistentUI Instance;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void UpdateUI()
    {
        foreach (ProfileCanvas header in FindObjectsOfType<ProfileCanvas>())
        {
            header.SendMessage("ProfileCanvasUpdate");
        }
    }
}
