/*
 * Shows the login canvas on start when the stored "Loaded" value is zero, which is also what
 * PlayerPrefs returns for a missing key. It shows the wallet canvas only while no wallet address
 * is recorded.
 */
using UnityEngine;

public class AuthenticationManager : MonoBehaviour
{
    [SerializeField] private GameObject LoginCanvas;
    [SerializeField] private GameObject WalletCanvas;

    // Start is called before the first frame update
    void Start()
    {
        if (PlayerPrefs.GetInt("Loaded") == 0)
        {
            LoginCanvas.SetActive(true);
        }
    }

    public void WalletCanvasUpdate()
    {
        if (GameDataManager.instance.DataHolder.data.has_wallet_address_added)
        {
            WalletCanvas.SetActive(false);
        }
        else
        {
            WalletCanvas.SetActive(true);
        }
    }
}
