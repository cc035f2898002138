using UnityEngine;
using UnityEngine.UI;

public class SpriteChanger : MonoBehaviour
{
    public Image imageComponent; // Drag the Image component here
    public Sprite[] sprites;     // Array of sprites to cycle through
    private int currentIndex = 0; // Current index in the sprite array

    /// <summary>
    /// On the first enable both OnEnable and Start run. Both reset, so the result is the same.
    /// </summary>
    void Start()
    {
        // Initialize with the first sprite when the script starts
        ResetToFirstSprite();
    }

    void OnEnable()
    {
        // Reset to the first sprite whenever the GameObject is enabled
        ResetToFirstSprite();
    }

    void Update()
    {
        // Check for mouse click or tap input
        if (Input.GetMouseButtonDown(0) || IsTouchDetected())
        {
            ChangeSprite();
        }
    }

    void ChangeSprite()
    {
        if (sprites.Length > 0)
        {
            // A press on the last sprite hides the object. Re-enabling it restarts from sprite 0
            // through OnEnable.
            if (currentIndex < sprites.Length - 1)
            {
                // Move to the next sprite
                currentIndex++;
                imageComponent.sprite = sprites[currentIndex];
            }
            else
            {
                gameObject.SetActive(false); // Set the game object to inactive
            }
        }
    }

    bool IsTouchDetected()
    {
        // Check if there is at least one touch
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            // Only the first touch is checked, and only on the frame it begins.
            return touch.phase == TouchPhase.Began;
        }

        return false;
    }

    // Reset to the first sprite
    void ResetToFirstSprite()
    {
        currentIndex = 0;
        if (sprites.Length > 0)
        {
            imageComponent.sprite = sprites[0];
        }
    }
}
