/*
 * Enables a behaviour when a Player or Enemy enters this trigger: an NPCCar or HealthPickup on
 * this object or a parent, otherwise a Bulldozer on this object only.
 */
using UnityEngine;

public class NPCEnabler : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.gameObject.tag == "Player" || collision.gameObject.tag == "Enemy")
        {
            // Only the first match in this order is enabled.
            if (GetComponentInParent<NPCCar>()) 
            { 
                GetComponentInParent<NPCCar>().enabled = true;
            }
            else if(GetComponentInParent<HealthPickup>()) 
            { 
                GetComponentInParent<HealthPickup>().enabled = true;
            }
            else if (GetComponent<Bulldozer>())
            {
                GetComponent<Bulldozer>().enabled = true;
            }
        }
    }
}
