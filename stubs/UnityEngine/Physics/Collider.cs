// Stand-in for UnityEngine.Collider, BoxCollider, SphereCollider, CapsuleCollider, Collision and ContactPoint
// (Unity physics): shapes that Physics tests for overlaps each fixed step. A sphere is a sphere (radius scaled by
// the largest scale axis); a box is the world axis-aligned box around the rotated, scaled box; a capsule is a
// box of 2r x height x 2r along its direction.
namespace UnityEngine
{
    public class Collider : Component
    {
        public Collider() { Physics.Register(this); }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody { get { return gameObject == null ? null : gameObject.GetComponentInParent<Rigidbody>(); } }

        /// <summary>The world axis-aligned box around the shape.</summary>
        public Bounds bounds
        {
            get
            {
                if (IsSphere)
                {
                    float r = WorldRadius;
                    return new Bounds(WorldCenter, new Vector3(r, r, r) * 2f);
                }
                var t = transform;
                var half = Vector3.Scale(LocalSize, t.lossyScale) * 0.5f;
                var q = t.rotation;
                var ax = q * Vector3.right * half.x;
                var ay = q * Vector3.up * half.y;
                var az = q * Vector3.forward * half.z;
                var ext = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(WorldCenter, ext * 2f);
            }
        }

        internal virtual bool IsSphere { get { return false; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.one; } }
        internal Vector3 WorldCenter { get { return transform.TransformPoint(LocalCenter); } }

        internal float WorldRadius
        {
            get
            {
                var s = transform.lossyScale;
                return LocalSize.x * 0.5f * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            }
        }

        internal bool Live
        {
            get { return enabled && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { return new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)); } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool IsSphere { get { return true; } }
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalSize { get { float d = Mathf.Abs(radius) * 2f; return new Vector3(d, d, d); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis of the height: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        internal override Vector3 LocalCenter { get { return center; } }

        internal override Vector3 LocalSize
        {
            get
            {
                float d = Mathf.Abs(radius) * 2f;
                float h = Mathf.Max(Mathf.Abs(height), d);
                return direction == 0 ? new Vector3(h, d, d) : direction == 2 ? new Vector3(d, d, h) : new Vector3(d, h, d);
            }
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
        /// <summary>Points from the other collider towards this one.</summary>
        public Vector3 normal { get; internal set; }
        public Collider thisCollider { get; internal set; }
        public Collider otherCollider { get; internal set; }
    }

    /// <summary>What OnCollisionEnter/Exit receive: the other collider and its body, seen from this one.</summary>
    public class Collision
    {
        internal ContactPoint m_Contact;

        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get; internal set; }
        public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
        /// <summary>The other body's velocity minus this one's, before the blow.</summary>
        public Vector3 relativeVelocity { get; internal set; }
        /// <summary>The impulse this body received.</summary>
        public Vector3 impulse { get; internal set; }
    }
}
