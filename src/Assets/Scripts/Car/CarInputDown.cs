/*
 * A UI button that, on press, tells the Player-tagged car to start moving down and sets the
 * Animator's Clicked flag, and on release reverses both.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarInputDown : Button
{
    GameObject playerCar;
    Animator anim;
    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The player is looked up on each press, and OnPointerUp reuses that reference, so a
        // release needs an earlier press.
        playerCar = GameObject.FindGameObjectWithTag("Player");

        base.OnPointerDown(eventData);

        anim = GetComponent<Animator>();
        anim.SetBool("Clicked", true);

        playerCar.GetComponent<PlayerCar>().MoveCarDownPressed();
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        playerCar.GetComponent<PlayerCar>().MoveCarDownReleased();
        anim.SetBool("Clicked", false);
    }
}
