/*
 * Lays the chapter buttons out in a row centred on the focused button. Only that button is
 * enlarged, brightened and enabled; the rest are dimmed and disabled. The next and previous
 * buttons move the focus and wrap around at either end.
 */
using UnityEngine;
using UnityEngine.UI;


public class ChapterSelection : MonoBehaviour
{
    public Button[] levelButtons;
    public Button nextButton;
    public Button previousButton;
    public Button selectChapterButton;

    public float spacing = 300f; 
    public float focusScale = 1.2f; 
    Color focusColor = Color.white; 
    Color nonFocusColor = new Color(0.5f,0.5f,0.5f,1); 

    private int currentLevelIndex = 0; 

    void Start()
    {
        
        // Starts the focus on the middle button: 5 buttons give index 2.
        currentLevelIndex = levelButtons.Length / 2;
        UpdateLevelDisplay();
      
        nextButton.onClick.AddListener(NextLevel);
        previousButton.onClick.AddListener(PreviousLevel);
    }

    void NextLevel()
    {
        currentLevelIndex = (currentLevelIndex + 1) % levelButtons.Length; 
        UpdateLevelDisplay();
    }

    void PreviousLevel()
    {
        // Adding the length keeps the value from going negative before the modulo, so going back
        // from 0 with 5 buttons gives (0 - 1 + 5) % 5 = 4.
        currentLevelIndex = (currentLevelIndex - 1 + levelButtons.Length) % levelButtons.Length; 
        UpdateLevelDisplay();
    }

    void UpdateLevelDisplay()
    {
        for (int i = 0; i < levelButtons.Length; i++)
        {
          
            float distance = Mathf.Abs(i - currentLevelIndex);
            float scaleMultiplier = (distance == 0) ? focusScale : 1f; 
            Color targetColor = (distance == 0) ? focusColor : nonFocusColor;

            bool isInteractable = (distance == 0);
            
            levelButtons[i].transform.localScale = new Vector3(scaleMultiplier, scaleMultiplier, 1f);
            levelButtons[i].image.color = targetColor;
            levelButtons[i].interactable = isInteractable;
            
            Vector3 position = Vector3.zero;
            // Positions are measured from the focused button: with index 2 and spacing 300, button
            // 0 sits at x = -600 and button 4 at x = 600.
            position.x = (i - currentLevelIndex) * spacing;
            levelButtons[i].GetComponent<RectTransform>().anchoredPosition = position;
        }
    }
}
