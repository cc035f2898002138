/*
 * Sets objectToDisable's active state to isActive, so it can enable the target as well as disable
 * it.
 */
using UnityEngine;

public class DisableGameObject : MonoBehaviour
{
    [SerializeField] private GameObject objectToDisable;
    [SerializeField] private bool isActive;

    public void DisableObject()
    {
        objectToDisable.SetActive(isActive);
    }
}
