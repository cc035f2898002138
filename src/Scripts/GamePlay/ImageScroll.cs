/*
 * Scrolls the RawImage's texture by moving its UV offset x and y units per second while keeping
 * its size.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageScroll : MonoBehaviour
{
    [SerializeField] RawImage image;
    [SerializeField] float x, y;
    
    void Update()
    {
        image.uvRect = new Rect(image.uvRect.position + new Vector2(x, y) * Time.deltaTime, image.uvRect.size);
    }
}
