/*
 * Clamps the scroll content's anchored position into the box between minBounds and maxBounds on
 * every LateUpdate, overriding wherever scrolling left it that frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class RestrictedScrolling : MonoBehaviour
{
    public ScrollRect scrollRect;
    public Vector2 minBounds;
    public Vector2 maxBounds;

    void LateUpdate()
    {
        Vector2 pos = scrollRect.content.anchoredPosition;
        pos.x = Mathf.Clamp(pos.x, minBounds.x, maxBounds.x);
        pos.y = Mathf.Clamp(pos.y, minBounds.y, maxBounds.y);
        scrollRect.content.anchoredPosition = pos;
    }
}
