/*
 * Drives a horizontal scrolling world picker. Every frame it works out which list item sits at the
 * scroll position, eases that item toward 1.1 scale and eases the others toward 0.9. Until the
 * tutorial is finished it shows a shine and a frame hint. When a world button reports its name,
 * the matching world is stored on New_LevelManager.
 */
using UnityEngine;
using UnityEngine.UI;

//Class to manage all the worlds
public class CampaignManager : MonoBehaviour
{
    [Header("UI Scrolling")] public ScrollRect scrollRect;

    public RectTransform contentPanel;
    public RectTransform sampleListItem;
    public HorizontalLayoutGroup HLG;

    private int currentItem = 0;
    private Transform child;
    private Vector3 OldScale;
    private Vector3 MinSize = new Vector3(0.9f, 0.9f, 0.9f);
    private Vector3 MaxSize = new Vector3(1.1f, 1.1f, 1.1f);
    [SerializeField] private float SmoothnessFactor = 0.3f;
    [SerializeField] private float SpacingVar = 60;
    [SerializeField] private GameObject shine;
    [SerializeField] private GameObject frame;

    private void Start()
    {
        ScaleItems();
        // GetInt returns 0 when the key was never saved, so a first-time player also sees the
        // hint.
        if (PlayerPrefs.GetInt("TutorialCompleted") == 0)
        {
            shine.SetActive(true);
            frame.SetActive(true);
        }
        else
        {
            shine.SetActive(false);
            frame.SetActive(false);
        }
    }
    private void Update()
    {
        FindCurrentItem();
        ScaleItems();
    }
    public void SelectedWorld(string worldName)
    {
        WorldType selectedWorld;

        // Matching ignores case; "CITY" and any unrecognised name both give WorldType.CITYDAY.
        switch (worldName.ToUpper())
        {
            case "DESERT":
                selectedWorld = WorldType.DESERT;
                break;
            case "CITY":
                selectedWorld = WorldType.CITYDAY;
                break;
            case "SPACE":
                selectedWorld = WorldType.SPACE;
                break;
            default:
                selectedWorld = WorldType.CITYDAY;
                break;
        }

        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.WorldType = selectedWorld;
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }
    }

    void ScaleChild(Vector3 scale)
    {
        Vector3 currentScale = child.localScale;
        // With the default factor each call covers 30% of the remaining gap, so a scale of 1.0
        // heading for 1.1 becomes 1.03 after one frame.
        this.OldScale = Vector3.Lerp(currentScale, scale, SmoothnessFactor);
        child.localScale = this.OldScale;
    }

    void ScaleItems()
    {
        for (int i = 0; i < contentPanel.childCount; i++)
        {
            // ScaleChild reads the shared child field, so the field must be set before each call.
            child = contentPanel.GetChild(i);
            if (i == currentItem)
            {
                ScaleChild(MaxSize);
            }
            else
            {
                ScaleChild(MinSize);
            }
        }
    }

    void FindCurrentItem()
    {
        // Divides the content's leftward offset by one item step. With width 200, HLG spacing 20
        // and SpacingVar 60 the step is 280, so x = -560 selects item 2.
        currentItem = Mathf.RoundToInt((0 - contentPanel.localPosition.x) /
                                       (sampleListItem.rect.width + HLG.spacing + SpacingVar));
    }
}
