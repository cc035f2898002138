// Stand-in for UnityEngine's Canvas and RectTransformUtility (UIModule; nothing is drawn here).
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
    }

    public static class RectTransformUtility
    {
        // Screen point to the rect's local space on the rect's plane: overlay canvases (no camera) use screen units as world units;
        // with a camera, the orthographic (2D) WorldToScreenPoint mapping is inverted.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            if (cam != null)
            {
                Vector3 o = cam.WorldToScreenPoint(new Vector3(0, 0, rect.position.z));
                Vector3 ex = cam.WorldToScreenPoint(new Vector3(1, 0, rect.position.z)) - o, ey = cam.WorldToScreenPoint(new Vector3(0, 1, rect.position.z)) - o;
                float det = ex.x * ey.y - ex.y * ey.x, dx = screenPoint.x - o.x, dy = screenPoint.y - o.y;
                if (Mathf.Abs(det) < 1e-6f)
                {
                    localPoint = Vector2.zero;
                    return false;
                }
                world = new Vector3((dx * ey.y - dy * ey.x) / det, (ex.x * dy - ex.y * dx) / det, rect.position.z);
            }
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }
    }
}
