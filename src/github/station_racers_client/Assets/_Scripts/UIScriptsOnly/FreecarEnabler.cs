/*
 * On Awake, decides whether to show a free-car welcome screen from the claimed-free-NFT flag and
 * the owned-car list on GameDataManager.instance; showing it also hides all loading screens,
 * otherwise the screen and this object are deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

public class FreecarEnabler : MonoBehaviour
{
    [SerializeField] private GameObject WelcomeScreen;

    private void Awake()
    {
        Debug.Log("Checking if welcome screen should be enabled...");
        Debug.Log($"HasClaimedFreeNFT: {HasClaimedFreeNFT()}");
        Debug.Log($"User Owned Cars Length: {GameDataManager.instance.nftCars?.user_owned_cars?.Length ?? 0}");

        // With valid data and the flag set, nothing runs here even if the car array is empty,
        // since the zero-length check lives only in EnableWelcomeScreenCanvas.
        if (!IsGameDataValid() || !HasClaimedFreeNFT())
        {
            EnableWelcomeScreenCanvas();
        }
    }

    private bool IsGameDataValid()
    {
        if (GameDataManager.instance.nftCars == null)
        {
            Debug.LogError("GameDataManager.instance.nftCars is null");
            return false;
        }
        if (GameDataManager.instance.nftCars.user_owned_cars == null)
        {
            Debug.LogError("GameDataManager.instance.nftCars.user_owned_cars is null");
            return false;
        }
        return true;
    }

    private bool HasClaimedFreeNFT()
    {
        // Assumes DataHolder and its data are set; the log line in Awake calls this before any
        // null check.
        return GameDataManager.instance.DataHolder.data.has_claimed_free_nft;
    }

    public void EnableWelcomeScreenCanvas()
    {
        if (WelcomeScreen == null) return;

        // Example: flag true with three cars takes the else branch; flag true with a null or empty
        // list counts as 0 and shows the screen.
        if (!HasClaimedFreeNFT() || (GameDataManager.instance.nftCars?.user_owned_cars?.Length ?? 0) == 0)
        {
            Debug.Log("User does not have owned cars or has not claimed NFT. Showing welcome screen.");
            WelcomeScreen.SetActive(true);
            if (LoadingCanvas.Instance != null)
            {
                LoadingCanvas.Instance.DisableAllLoadingScreens();
            }
            else
            {
                Debug.LogError("LoadingCanvas.Instance is null");
            }
        }
        else
        {
            Debug.Log("User has owned cars and has claimed NFT.");
            WelcomeScreen.SetActive(false);
            gameObject.SetActive(false);
        }
    }
}
