// Stand-in for UnityEngine's 2D physics (colliders, collisions, rigidbodies, raycasts, layer masks): nothing is simulated; whoever drives the engine delivers the collision messages (Engine.Send), and Physics2D.Raycast tests the active BoxCollider2Ds.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
        /// <summary>The world-space box around the collider.</summary>
        public virtual Bounds bounds => new Bounds(transform.TransformPoint(offset), Vector3.zero);

        /// <summary>True when both colliders are active and enabled and their world boxes meet.</summary>
        public bool IsTouching(Collider2D collider)
        {
            if (collider == null || !isActiveAndEnabled || !collider.isActiveAndEnabled) return false;
            Bounds a = bounds, b = collider.bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
        public override Bounds bounds => Renderer.WorldBox(transform, offset, size);
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                float r = radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
                return new Bounds(transform.TransformPoint(offset), new Vector3(2f * r, 2f * r, 0f));
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
    }

    public class Collision2D
    {
        readonly ContactPoint2D[] contacts;

        /// <summary>What the receiver of OnCollision*2D gets: collider is the one it hit, otherCollider its own; one contact at the middle of where their boxes meet.</summary>
        public Collision2D(Collider2D collider, Collider2D otherCollider)
        {
            this.collider = collider;
            this.otherCollider = otherCollider;
            Bounds a = collider.bounds, b = otherCollider.bounds;
            var point = new Vector2((Mathf.Max(a.min.x, b.min.x) + Mathf.Min(a.max.x, b.max.x)) / 2f, (Mathf.Max(a.min.y, b.min.y) + Mathf.Min(a.max.y, b.max.y)) / 2f);
            contacts = new[] { new ContactPoint2D { point = point, normal = ((Vector2)(b.center - a.center)).normalized } };
        }

        public Collider2D collider { get; }
        public Collider2D otherCollider { get; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
        public int contactCount => contacts.Length;
        public ContactPoint2D GetContact(int index) => contacts[index];
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity { get; set; }
        public float angularDamping { get; set; }

        /// <summary>Changes the velocity as the next physics step would, for a body of unit mass.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            linearVelocity += mode == ForceMode2D.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public class Rigidbody : Component
    {
    }

    public struct RaycastHit
    {
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    [Serializable]
    public struct LayerMask
    {
        int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask layerMask) => layerMask.mask;
        public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>The nearest active, enabled BoxCollider2D on the mask's layers that the ray meets within the distance (distance 0 if it starts inside one).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            direction = direction.normalized;
            RaycastHit2D best = default;
            foreach (var box in Object.FindObjectsOfType<BoxCollider2D>())
            {
                if (!box.enabled || (layerMask & (1 << box.gameObject.layer)) == 0) continue;
                Bounds b = box.bounds;
                float near = 0f, far = distance;
                if (!Slab(origin.x, direction.x, b.min.x, b.max.x, ref near, ref far) || !Slab(origin.y, direction.y, b.min.y, b.max.y, ref near, ref far)) continue;
                if (!best || near < best.distance) best = new RaycastHit2D { collider = box, point = origin + direction * near, distance = near };
            }
            return best;
        }

        static bool Slab(float origin, float direction, float min, float max, ref float near, ref float far)
        {
            if (Mathf.Abs(direction) < 1e-8f) return origin >= min && origin <= max;
            float t1 = (min - origin) / direction, t2 = (max - origin) / direction;
            near = Mathf.Max(near, Mathf.Min(t1, t2));
            far = Mathf.Min(far, Mathf.Max(t1, t2));
            return near <= far;
        }
    }
}
