using UnityEngine;

public class DisableObject : MonoBehaviour
{
    
    /// <summary>
    /// Has no parameters and is not called within this class, so it can be invoked by name, for
    /// example from an animation event.
    /// </summary>
    void DisableObjectAfterUse()
    {
        //Disabling the gameobject when the animation is over
        this.gameObject.SetActive(false);
    }
}
