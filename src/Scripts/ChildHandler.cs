/*
 * When a Player or Enemy enters the trigger, this object starts moving right at moveSpeed units
 * per second and sets its children's active state to TrueOrFalse. Movable stays set after exit;
 * other scripts clear it.
 */
using UnityEngine;

public class ChildHandler : MonoBehaviour
{
    [SerializeField] bool AllChild;
    [SerializeField] bool TrueOrFalse;
    public bool Movable;
    [Range(0,20)]
    [SerializeField] float moveSpeed;

    [SerializeField] GameObject frontalertIcon;              

    
    void Update()
    {
        if (Movable)
        {
            transform.Translate(moveSpeed*Time.deltaTime* Vector3.right);
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player")||(collision.gameObject.CompareTag("Enemy")))
        {
            Movable = true;

            // AllChild covers every direct child; otherwise only the first child is set, and it
            // must exist or GetChild throws.
            if (AllChild)
            {
                foreach (Transform item in transform)
                {
                    item.gameObject.SetActive(TrueOrFalse);
                }
            }
            else
                transform.GetChild(0).gameObject.SetActive(TrueOrFalse);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
    }
}
