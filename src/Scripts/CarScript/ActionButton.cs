/*
 * A UI button that, when pressed during play, runs its press animation and makes the player car
 * use and then drop its held pickup; releasing it clears the animation flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ActionButton : Button
{
    private Transform pickupBox;
    private GameObject playerCar;
    private string PlayerCarTag = "Player";
    private Animator anim;
    public override void OnPointerDown(PointerEventData eventData)
    {
        // After game over the button disables itself and skips base press handling.
        if (GameManager.instance.isGameOver)
        {
            GetComponent<Button>().interactable = false;
            return;
        }
        base.OnPointerDown(eventData);

       anim = GetComponent<Animator>();
       anim.SetBool("Clicked", true);


      // The player is looked up by tag on every press, and the pickup box is taken as child index
      // 6, so the car needs more than six children.
      playerCar=GameObject.FindGameObjectWithTag(PlayerCarTag);
        if (playerCar.transform.childCount > 6) {
            pickupBox = playerCar.transform.GetChild(6);
            pickupBox.GetComponent<PickupBox>().UsePowerUp();
            pickupBox.GetComponent<PickupBox>().DisablePickup();
        }
    }
    public override void OnPointerUp(PointerEventData eventData)
    {
        if (anim != null)
        {
            anim.SetBool ("Clicked", false);
        }
    }
}
