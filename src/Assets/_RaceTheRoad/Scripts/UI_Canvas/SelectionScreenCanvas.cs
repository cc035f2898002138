/*
 * Main selection menu: its buttons ask New_CanvasManager to open the garage, campaign or
 * coming-soon canvases, or switch on the single-player canvas. Start also hides the loading
 * canvas. CheckTutorialStatus runs in both Awake and Start and reads the TutorialCompleted
 * PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionScreenCanvas : MonoBehaviour
{
    [SerializeField] private GameObject SinglePlayercanvas;
    [SerializeField] private GameObject shine;

    private void Awake()
    {
        CheckTutorialStatus();
    }

    void Start()
    {
         New_CanvasManager.instance.LoadingCanvas(false);
        CheckTutorialStatus();


    }
    public void CommingSoonButton()
    {
        New_CanvasManager.instance.CommingSoonCanvas(true);
    }

    public void SinglePlayerButton()
    {

        SinglePlayercanvas.SetActive(true);

    }

    public void GarageButton()
    {
        New_CanvasManager.instance.GarageCanvas(true);
    }
    public void CampaignButton()
    {
        New_CanvasManager.instance.CampaignCanvas(true);
    }


    public void CheckTutorialStatus()
    {
        int tutorialStatus = PlayerPrefs.GetInt("TutorialCompleted");
    }

}
