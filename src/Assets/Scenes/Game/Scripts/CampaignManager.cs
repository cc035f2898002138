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
        ScallingFunction();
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
        ItemCheaker();
        ScallingFunction();
    }
    public void SelectedWorld(string worldstring)
    {
        WorldType selctedworld;

        switch (worldstring.ToUpper())
        {
            case "DESERT":
                selctedworld = WorldType.DESERT;
                break;
            case "CITY":
                selctedworld = WorldType.CITYDAY;
                break;
            case "SPACE":
                selctedworld = WorldType.SPACE;
                break;
            default:
                selctedworld = WorldType.CITYDAY;
                break;
        }

        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.WorldType = selctedworld;
        }
        else
        {
            Debug.Log("New_LevelManager.Instance Is Null At :" + gameObject.name);
        }
    }

    void Scalling(Vector3 scale)
    {
        Vector3 OldScale = child.localScale;
        this.OldScale = Vector3.Lerp(OldScale, scale, SmoothnessFactor);
        child.localScale = this.OldScale;
    }

    void ScallingFunction()
    {
        for (int i = 0; i < contentPanel.childCount; i++)
        {
            child = contentPanel.GetChild(i);
            if (i == currentItem)
            {
                Scalling(MaxSize);
            }
            else
            {
                Scalling(MinSize);
            }
        }
    }

    void ItemCheaker()
    {
        currentItem = Mathf.RoundToInt((0 - contentPanel.localPosition.x) /
                                       (sampleListItem.rect.width + HLG.spacing + SpacingVar));
    }
}
