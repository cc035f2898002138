/*
 * When an object tagged Player or Enemy enters this trigger, this activates the object's first
 * child. If there are no children, it logs the object's name instead, and any other children stay
 * as they are.
 */
using UnityEngine;

public class EnableGameObject : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player")|| (collision.gameObject.CompareTag("Enemy")))
        { // Check if there is a child object
            Transform child = this.transform.childCount > 0 ? this.transform.GetChild(0) : null;
            if (child != null)
                {
                    // Activate the child object
                    child.gameObject.SetActive(true);
                }
                else { Debug.Log("No child object found in " + this.gameObject.name); }
        }
                
        

    }


    
}
