/*
 * A UI button that, on press, tells the Player-tagged car to start moving up and sets the
 * Animator's Clicked flag, and on release reverses both.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarInputUp : Button
{
    Animator anim;
    GameObject playerCar;
    public override void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The player is looked up on each press, and OnPointerUp reuses that reference, so a
        // release needs an earlier press.
        playerCar = GameObject.FindGameObjectWithTag("Player");

        base.OnPointerDown(eventData);

        anim = GetComponent<Animator>();
        anim.SetBool("Clicked", true);

        playerCar.GetComponent<PlayerCar>().MoveCarUpPressed();
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        playerCar.GetComponent<PlayerCar>().MoveCarUpReleased();
        anim.SetBool("Clicked", false);
    }
}
