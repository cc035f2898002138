/*
 * Each Tab press moves focus to the next input field, wrapping from the last back to the first.
 */
using UnityEngine;
using TMPro;
public class InputFieldSwitcher : MonoBehaviour
{
    public TMP_InputField[] inputFields;
    private int focusedIndex;
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            focusedIndex = (focusedIndex + 1) % inputFields.Length;
            inputFields[focusedIndex].Select();
        }
    }
}
