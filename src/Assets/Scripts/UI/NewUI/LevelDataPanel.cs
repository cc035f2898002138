/*
 * Shows the objectives of the level currently selected in CanvasLevel. On enable and on disable,
 * Init finds a CanvasLevel if none is assigned and returns when none exists. It then takes
 * LevelDatabase[selectedLevel].objective and writes each objective's text and completed star into
 * the Objectives slot at the same index. Because the loop runs over Objectives.Length, the data
 * needs at least that many objectives.
 */
using UnityEngine;
using TMPro;

public class LevelDataPanel : MonoBehaviour
{
    [SerializeField] private Objective[] Objectives;


   Objective objective;

    [SerializeField] private CanvasLevel canvasLevel;

    private ObjectiveData[] objectiveDatas;

    private void OnEnable()
    {
        Init();
    }

    private void OnDisable()
    {
        Init();
    }


    void Init()
    {
        if (canvasLevel == null)
        {
            canvasLevel = FindAnyObjectByType<CanvasLevel>();
        }

        if (canvasLevel == null)
        { 
            return;
        }


         objectiveDatas = canvasLevel.LevelDatabase[canvasLevel.selectedLevel].objective;
       
        for (int i = 0; i < Objectives.Length; i++)
        {
           
          
            objective = Objectives[i];
          objective.txt_Objective.text =  objectiveDatas[i].objectiveString;

            objective.MainStar.SetActive(objectiveDatas[i].completed);
        }

    }




}
