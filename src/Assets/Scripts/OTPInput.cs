using TMPro;
using UnityEngine;

public class OTPInput : MonoBehaviour
{
    public TMP_InputField[] otpFields;

    void Start()
    {
        for (int i = 0; i < otpFields.Length; i++)
        {
            // The listener ignores the typed text and only uses this captured index to find the
            // field.
            int currentIndex = i; // Capture the current index for the lambda function
            otpFields[i].onValueChanged.AddListener(text => OnOtpFieldChanged(currentIndex));
        }
    }
    /// <summary>
    /// Focus moves only when the field holds exactly one character; clearing it or pasting several
    /// characters leaves focus where it is.
    /// </summary>
    void OnOtpFieldChanged(int currentIndex)
    {
        // Check if the text in the current field has exactly one character
        if (otpFields[currentIndex].text.Length == 1)
        {
            // Move to the next field if it's not the last one
            if (currentIndex < otpFields.Length - 1)
            {
                otpFields[currentIndex + 1].Select();
                // Select alone does not put the caret in the next field; ActivateInputField starts
                // editing there.
                otpFields[currentIndex + 1].ActivateInputField();
            }
        }
    }
}
