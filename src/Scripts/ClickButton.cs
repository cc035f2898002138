using UnityEngine;
using UnityEngine.UI;

public class ClickButton : MonoBehaviour
{
    // Start is called before the first frame update
    public Button yourButton;

    void Start()
    {
        Button btn = yourButton.GetComponent<Button>();
        // yourButton must be assigned in the Inspector, or Start throws.
        btn.onClick.AddListener(TaskOnClick);
    }

    void TaskOnClick()
    {
        Debug.Log("You have clicked the button!");
    }
}
