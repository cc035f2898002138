/*
 * Keeps one persistent manager that spawns message prefabs. ShowMessage instantiates the message
 * canvas and sets its text. HandleResponseStatus maps wallet-update status codes to text before
 * calling ShowMessage. ShowReloadCanvas erases all PlayerPrefs before showing the reload prefab.
 * Both prefabs need a MessageCanvas component.
 */
using UnityEngine;

public class MessageManager : MonoBehaviour
{
    public static MessageManager Instance;
    public GameObject messageCanvasPrefab;

    public GameObject ReloadCanvasPrefab;

    void Awake()
    {
        // The first instance to wake becomes Instance, and any later copy destroys its own
        // GameObject.
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        DontDestroyOnLoad(Instance);
    }

    public void ShowMessage(string message)
    {
        GameObject messageCanvasInstance = Instantiate(messageCanvasPrefab);
        MessageCanvas messageCanvas = messageCanvasInstance.GetComponent<MessageCanvas>();
        messageCanvas.SetMessage(message);
    }

    public void HandleResponseStatus(int statusCode)
    {
        string message;
        // Any code other than 201, 409 or 400 gets the generic error text.
        switch (statusCode)
        {
            case 201:
                message = "Wallet address updated successfully.";
                break;
            case 409:
                message = "This wallet address already exists or has been added. Please contact support.";
                break;
            case 400:
                message = "Error updating wallet details. Please ensure the wallet address is correct and try again.";
                break;
            default:
                message = "An unexpected error occurred. Please try again.";
                break;
        }
        ShowMessage(message);
    }

    public void ShowReloadCanvas(string message)
    {
        // Every saved preference is erased before the reload message appears.
        PlayerPrefs.DeleteAll();

        GameObject reloadCanvasInstance = Instantiate(ReloadCanvasPrefab);
        MessageCanvas reloadCanvas = reloadCanvasInstance.GetComponent<MessageCanvas>();
        reloadCanvas.SetMessage(message);
    }
}
