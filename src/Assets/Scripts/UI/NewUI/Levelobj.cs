/*
 * Represents one level card whose fields CanvasLevel fills before toggling the card. Init runs on
 * enable, disable and Start. It shows leveltext and each objective's text, counts the completed
 * objectives, and lights that many main stars from the left.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;



public class Levelobj : MonoBehaviour
{
    public RectTransform level;
    public string leveltext;

   
    public TextMeshProUGUI txt_lvl;
    public GameObject objectivePanel;
    public GameObject lockPanel;
    public bool unlocked;
    public GameObject Completed;
    public GameObject active;
    [SerializeField]  private int StarCounter;

    public Objective[] objective;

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

    void Init()
    {
        txt_lvl.text = leveltext;

        StarCounter = 0;
        foreach (var item in objective)
        {       
                
            item.txt_Objective.text = item.objectiveString;

            if(item.completed)
                StarCounter += 1;

            // go_star stays visible only for objectives that are not yet completed.
            item.go_star.SetActive(!item.completed);
        }

        // The switch reads objective[0] to objective[2], so a card needs at least three
        // objectives. Stars fill from the left regardless of which objectives are done. For
        // example, if only the third objective is complete, StarCounter is 1 and
        // objective[0].MainStar lights. Counts above 3 fall to default and leave the stars
        // unchanged.
        switch (StarCounter)
        {
            case 0:
                objective[0].MainStar.SetActive(false);
                objective[1].MainStar.SetActive(false);
                objective[2].MainStar.SetActive(false);
                break;
            case 1:
                objective[0].MainStar.SetActive(true);
                objective[1].MainStar.SetActive(false);
                objective[2].MainStar.SetActive(false);
                break;
            case 2:
                objective[0].MainStar.SetActive(true);
                objective[1].MainStar.SetActive(true);
                objective[2].MainStar.SetActive(false);
                break;
            case 3:
                objective[0].MainStar.SetActive(true);
                objective[1].MainStar.SetActive(true);
                objective[2].MainStar.SetActive(true);
                break;
            default:
                break;
        }
    }
}
