/*
 * Keeps this panel visible while the stored "Saved" preference is 0. Once that value is above
 * zero, it shows the tap-to-play prompt and logo objects and hides itself.
 */
using UnityEngine;

public class SomethingImportantPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject tapToPlay;
    [SerializeField]
    private GameObject raceCadeLogo;

    private void Start()
    {
        if (!PlayerPrefs.HasKey("Saved"))
        {
            // A missing key is stored as 0, which leaves the panel showing.
            PlayerPrefs.SetInt("Saved", 0);
        }
        if (PlayerPrefs.GetInt("Saved") > 0)
        {
            tapToPlay.SetActive(true);
            raceCadeLogo.SetActive(true);
            gameObject.SetActive(false);
        }
    }

}
