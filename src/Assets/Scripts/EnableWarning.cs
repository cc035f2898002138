/*
 * Shows the popup when a Player-tagged collider enters and hides it 3 seconds later through
 * Invoke.
 */
using UnityEngine;

public class EnableWarning : MonoBehaviour
{
    [SerializeField] private GameObject popup;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            popup.SetActive(true);
            Invoke(nameof(DisablePopup),3);
        }
    }

    private void DisablePopup()
    {
        popup.SetActive(false);
    }
}
