// Stand-in for UnityEngine's textures, sprites, renderers, cameras and Screen (nothing is drawn here; they keep what they are told).
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>Local bounds in world units: the rect's size over pixelsPerUnit, centred against the pivot.</summary>
        public Bounds bounds { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            Vector2 size = rect.size / pixelsPerUnit;
            var center = new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f);
            return new Sprite { texture = texture, rect = rect, bounds = new Bounds(center, size) };
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>World-space box around a local rectangle of the transform (scale, rotation and position applied).</summary>
        internal static Bounds WorldBox(Transform t, Vector2 center, Vector2 size)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = t.TransformPoint(new Vector3(center.x + size.x * ((i & 1) - 0.5f), center.y + size.y * ((i >> 1) - 0.5f), 0f));
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
            }
            return new Bounds(new Vector3((minX + maxX) / 2f, (minY + maxY) / 2f, t.position.z), new Vector3(maxX - minX, maxY - minY, 0f));
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds => sprite == null ? base.bounds : WorldBox(transform, sprite.bounds.center, sprite.bounds.size);
    }

    public class Camera : Behaviour
    {
        /// <summary>Half the view's height in world units (the camera is orthographic, as in the game's 2D scenes).</summary>
        public float orthographicSize { get; set; } = 5f;
        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in FindObjectsOfType<Camera>()) if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            return new Vector3(0.5f + d.x / (2f * orthographicSize * aspect), 0.5f + d.y / (2f * orthographicSize), d.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }
    }

    public static class Screen
    {
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }
}
