using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Speedometer : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI carspeedText;
    float speed;

    PlayerCar playerCar;
    void LateUpdate()
    {
        // Find the player car if it's not already assigned
        if (playerCar == null)
        {
            playerCar = FindAnyObjectByType<PlayerCar>();
        }

        // Ensure the speed text and player car are not null
        if (playerCar != null && carspeedText != null)
        {
            // 7.2 is twice 3.6, the m/s to km/h factor; for example, a speed of 10 shows 72km/h.
            speed = playerCar.CurrentCarSpeed * 7.2f;
            carspeedText.text = speed.ToString("0") + "km/h";
        }
    }
}
