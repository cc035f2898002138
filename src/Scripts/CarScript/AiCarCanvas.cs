using UnityEngine;
using UnityEngine.UI;

// The small canvas over an AI car: AICar shows the power-up it holds in img_Powerup.
public class AiCarCanvas : MonoBehaviour
{
    public Image img_Powerup;
}
