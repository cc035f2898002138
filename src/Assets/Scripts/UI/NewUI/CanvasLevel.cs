/*
 * Defines the serialized level data and fills the level-select cards from it. Init picks the
 * LevelDisplay array for New_LevelManager's current world. It copies each entry's unlock flag,
 * label, completion state and objectives onto the Levelobj card at the same index. It then sets
 * the lock panels and turns every card off and on so that each card redraws itself. SelctedLevel
 * records the chosen index and passes it on, one-based, as levelToLoad. ScaleUP and ScaleDown
 * resize card rects and show the selected card's objective panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Diagnostics;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using UnityEngine.Events;

[Serializable]
public class Objective
{
    public GameObject MainStar;
    public string objectiveString;
    public bool completed;
    public TextMeshProUGUI txt_Objective;
    public GameObject go_star;
}

[Serializable]
public class ObjectiveData
{
    /// <summary>
    /// Init copies only objectiveString and completed onto the cards.
    /// </summary>
    public EnumObjective Objective;
    public string objectiveString;
    public bool completed;
    public float ObjectiveDetailCounter;
}


[Serializable]
public class ObjectiveDetails
{
    public int Position, PowerUpsUsed, Kill_Enemy,  Kill_NPC, Kill_Static, Kill_Rocket, Kill_Bomb;

    public float Time;
}





[Serializable]
public class LevelDisplay
{
  public  bool unlocked;
    public string level;
    public bool Completed;
    public ObjectiveDetails PlayerDetails;
    public ObjectiveData[] objective;

    public  UnityEngine.AddressableAssets.AssetReferenceGameObject LevelPrefab;
}
[Serializable]
public class LevelHolder
{
    /// <summary>
    /// Holds one array per world; Init chooses among them by New_LevelManager's WorldType.
    /// </summary>
    public LevelDisplay[] City;
    public LevelDisplay[] Desert;
    public LevelDisplay[] Space;
    public LevelDisplay[] TimeAttack;
    
}




public class CanvasLevel : MonoBehaviour
{
   [SerializeField] private LevelHolder LevelHolder;
  
   /// <summary>
   /// Public because LevelDataPanel reads the entry at selectedLevel from it.
   /// </summary>
   [SerializeField] public LevelDisplay[] LevelDatabase;
    [SerializeField] private Levelobj[] levobjs;


    [Header("Ui Related")]
    [SerializeField] public int selectedLevel;
    /// <summary>
    /// Both ScaleUP and ScaleDown keep this height, so only the width switches between MinWidth and
    /// MaxWidth.
    /// </summary>
    private readonly float height = 480;
    [SerializeField] private float MinWidth;
    [SerializeField] private float MaxWidth;
    [SerializeField] private RectTransform Rect;
    [SerializeField] private ContentSizeFitter sizeFitter;
    [SerializeField] private GameObject shine;
    [SerializeField] private GameObject frame;

    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
        Init();
    }

    void Start()
    {
        Init();    
    }
    public void Init()
    {
        // PlayerPrefs.GetInt returns 0 for a missing key, so shine and frame stay visible until a
        // non-zero "TutorialCompleted" is stored.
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
        

        // With no New_LevelManager, or a world outside these four, LevelDatabase keeps its
        // serialized value.
        if(New_LevelManager.Instance != null)
        {
          LevelHolder  = New_LevelManager.Instance.LevelHolder;

            if (New_LevelManager.Instance.WorldType == WorldType.CITYDAY)
            {
                LevelDatabase = LevelHolder.City;
            }
            else if (New_LevelManager.Instance.WorldType == WorldType.DESERT)
            {
                LevelDatabase = LevelHolder.Desert;
            }
            else if (New_LevelManager.Instance.WorldType == WorldType.SPACE)
            {
                LevelDatabase = LevelHolder.Space;
            }
            else if (New_LevelManager.Instance.WorldType == WorldType.TIMEATTACK)
            {
                LevelDatabase = LevelHolder.TimeAttack;
            }
        }

        // The same index i is used for data and cards, so levobjs needs at least as many cards as
        // LevelDatabase has entries. Each entry also needs at least as many objectives as its
        // card. Cards beyond the data keep their old values.
        for (int i = 0; i < LevelDatabase.Length; i++)
        {

            levobjs[i].unlocked = LevelDatabase[i].unlocked;
            levobjs[i].leveltext = LevelDatabase[i].level;
          
            levobjs[i].Completed.SetActive(LevelDatabase[i].Completed);
            for (int k = 0; k < levobjs[i].objective.Length; k++)
            {
                levobjs[i].objective[k].objectiveString = LevelDatabase[i].objective[k].objectiveString;

                levobjs[i].objective[k].completed = LevelDatabase[i].objective[k].completed;

             
            }
          
        }

        foreach (var t in levobjs)
        Lockunlock(t);
        // Turning each card off and then on runs Levelobj's OnDisable and OnEnable, both of which
        // call its Init, so the values just copied are redrawn.
        foreach (var t in levobjs)
        {
           t.gameObject.SetActive(false);
        }
        
         foreach (var t in levobjs)
        {
            t.gameObject.SetActive(true);
        }
    }

    private void Lockunlock(Levelobj levelobj)
    {

        if(levelobj.unlocked == false)
        {
            levelobj.lockPanel.SetActive(true);
           
        }
        else
        {
            levelobj.lockPanel.SetActive(false);
        }

    }
    /// <summary>
    /// Example: choosing the first card, index 0, sets levelToLoad to 1.
    /// </summary>
    public void SelctedLevel(int level)
    {
        selectedLevel = level;
        if (New_LevelManager.Instance != null)
        {
            New_LevelManager.Instance.levelToLoad = level + 1;
        }
        else
        {
            UnityEngine.Debug.Log("New_LevelManager.Instance Is Null At :" + this.gameObject.name);
        }
    }

    /// <summary>
    /// Every card is shrunk first. Only the card at selectedLevel gets its objective panel and
    /// active marker, and any other visible panel is hidden. The panel therefore follows
    /// selectedLevel, not the scalable argument, so SelctedLevel must run first for the two to
    /// match.
    /// </summary>
    public void ScaleUP(RectTransform scalable)
    {
        for (int i = 0;i < levobjs.Length;++i)
        {
            ScaleDown(levobjs[i].level);
             if( i == selectedLevel)
            {
                levobjs[i].objectivePanel.SetActive(true);
                levobjs[i].active.SetActive(true);
            }    
            else if (levobjs[i].objectivePanel.activeInHierarchy)
            {
                levobjs[i].objectivePanel.SetActive(false);
                levobjs[i].active.SetActive(false);

            }

        }

        // Rect only holds whichever rect was resized last.
        Rect = scalable;

        Rect.sizeDelta = new Vector2(MaxWidth, height);
        Rect.transform.localScale = Vector3.one * 1.1f;
        
        ContentOnOff();

    }

    public void ScaleDown(RectTransform scalable)
    {
        Rect = scalable;

        Rect.sizeDelta = new Vector2(MinWidth, height);
        Rect.transform.localScale = Vector3.one;

        ContentOnOff();
    }

  
   /// <summary>
   /// Returns every card to its small size and hides every objective panel and active marker.
   /// </summary>
   public void AllScaleDown()
    {
        foreach(var item in levobjs)
        {

            ScaleDown(item.level);
            item.objectivePanel.SetActive(false);
            item.active.SetActive(false);

        }
    }

    /// <summary>
    /// Changing the fit mode away and back marks the fitter for a rebuild, so the content width is
    /// measured again after the card widths change.
    /// </summary>
    private void ContentOnOff()
    {
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
        sizeFitter.horizontalFit = ContentSizeFitter.FitMode.MinSize;
    }


    /// <summary>
    /// The level to open is not passed here; it comes from levelToLoad, set earlier by
    /// SelctedLevel.
    /// </summary>
    public void LoadLevel()
    {
        SceneManager.LoadScene("Play");
    }
}
