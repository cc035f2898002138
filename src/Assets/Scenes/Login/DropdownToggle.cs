/*
 * Opens and closes a dropdown panel by toggling its active state on each button click; the panel
 * starts closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropdownToggle : MonoBehaviour
{
    [SerializeField] private Button dropdownButton;
    [SerializeField] private GameObject dropdownContent;

    /// <summary>
    /// This flag matches the panel only because Start hides the panel and, in this class, only
    /// ToggleDropdown changes it.
    /// </summary>
    private bool isDropdownActive = false;

    // Start is called before the first frame update
    private void Start()
    {
        if (dropdownButton != null)
        {
            dropdownButton.onClick.AddListener(ToggleDropdown);
        }
        else
        {
            Debug.LogError("Dropdown Button reference is missing!");
        }

        if (dropdownContent != null)
        {
            dropdownContent.SetActive(false);
        }
        else
        {
            Debug.LogError("Dropdown Content reference is missing!");
        }
    }

    private void ToggleDropdown()
    {
        isDropdownActive = !isDropdownActive;

        if (dropdownContent != null)
        {
            dropdownContent.SetActive(isDropdownActive);
        }
    }

    private void OnDestroy()
    {
        // Removes the click handler so the button no longer calls into this component after it is
        // destroyed.
        if (dropdownButton != null)
        {
            dropdownButton.onClick.RemoveListener(ToggleDropdown);
        }
    }
}
