// Stand-in for UnityEngine.Physics, RaycastHit and LayerMask (Unity physics): plain, not a physics engine. Each
// fixed step every simulated Rigidbody moves by its velocity (gravity, drag), then every overlap between live
// colliders where at least one side has a Rigidbody is handled: with a trigger it calls OnTriggerEnter/Exit; else
// the bodies exchange momentum along the line between their centres (against a static collider or a kinematic
// body, which weighs infinitely much, along the face normal, losing the velocity into it), are pushed apart, and
// get OnCollisionEnter/Exit. A struck body tips over by the blow (spheres roll, they don't tip). Rays hit spheres
// and the colliders' boxes. Layers are a fixed table.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        /// <summary>
        /// The layer names come from this fixed table, whereas Unity reads them from the project's
        /// layer settings. A name not in the table gives -1, as in Unity, and the empty slots can
        /// never match because empty names are turned away first.
        /// </summary>
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "StageFloor", "Ball", "Pin" };

        public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        const float Skin = 0.001f;         // bodies this close count as touching (a resting contact)
        const float Bounce = 0.5f;         // restitution between two moving bodies
        const float MaxSubstepMove = 0.04f; // a fast body is moved in steps of at most this much

        static readonly List<Rigidbody> s_Bodies = new List<Rigidbody>();
        static readonly List<Collider> s_Colliders = new List<Collider>();
        static Dictionary<long, Pair> s_Touching = new Dictionary<long, Pair>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        static Physics()
        {
            EngineLoop.OnFixedStep += Step;
            EngineLoop.OnReset += () =>
            {
                s_Bodies.Clear();
                s_Colliders.Clear();
                s_Touching.Clear();
                gravity = new Vector3(0f, -9.81f, 0f);
            };
        }

        internal static void Register(Rigidbody body) { s_Bodies.Add(body); }
        internal static void Register(Collider collider) { s_Colliders.Add(collider); }

        // ---- Raycasts ----

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = new List<RaycastHit>();
            foreach (var c in s_Colliders.ToArray())
            {
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                if (Cast(c, ray, out var hit) && hit.distance <= maxDistance)
                    hits.Add(hit);
            }
            // Sorting nearest first is this stub's own behaviour. Unity's RaycastAll returns its
            // hits in no guaranteed order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : default(RaycastHit);
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }

        // A ray starting inside a collider does not hit it (as in Unity).
        static bool Cast(Collider c, Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            float distance;
            Vector3 normal;
            if (c.IsSphere)
            {
                var centre = c.WorldCenter;
                float r = c.WorldRadius;
                var oc = ray.origin - centre;
                float b = Vector3.Dot(oc, ray.direction);
                float q = oc.sqrMagnitude - r * r;
                float disc = b * b - q;
                if (q <= 0 || disc < 0)
                    return false;
                distance = -b - Mathf.Sqrt(disc);
                if (distance < 0)
                    return false;
                normal = (ray.GetPoint(distance) - centre).normalized;
            }
            else
            {
                // A box, capsule or rotated box is hit through its world axis-aligned bounds, so
                // the ray can strike empty corners and the normal is always a world axis. Unity
                // hits the collider's true shape.
                var box = c.bounds;
                if (box.Contains(ray.origin) || !box.IntersectRay(ray, out distance))
                    return false;
                var local = ray.GetPoint(distance) - box.center;
                var ext = box.extents;
                int axis = 0;
                float best = -1;
                for (int i = 0; i < 3; i++)
                {
                    float f = ext[i] > 0 ? Mathf.Abs(local[i]) / ext[i] : 1f;
                    if (f > best)
                    {
                        best = f;
                        axis = i;
                    }
                }
                normal = Vector3.zero;
                normal[axis] = Mathf.Sign(local[axis]);
            }
            hit = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = c };
            return true;
        }

        // ---- The fixed step ----

        class Shape
        {
            public Collider Collider;
            public Rigidbody Body;
            public bool Sphere;
            public Vector3 Centre;
            public float Radius;
            public Bounds Box;

            public void Update()
            {
                Centre = Collider.WorldCenter;
                Box = Collider.bounds;
                Radius = Sphere ? Collider.WorldRadius : 0f;
            }
        }

        class Pair
        {
            public Shape A, B;
            public bool Trigger;
            public Collision ForA, ForB;
        }

        static void Step(float dt)
        {
            s_Bodies.RemoveAll(b => !Object.IsAlive(b));
            s_Colliders.RemoveAll(c => !Object.IsAlive(c));

            var bodies = s_Bodies.FindAll(b => b.Simulated);
            var shapes = new List<Shape>();
            foreach (var c in s_Colliders)
            {
                if (c.Live)
                    shapes.Add(new Shape { Collider = c, Body = c.attachedRigidbody, Sphere = c.IsSphere });
            }
            var tips = new HashSet<Rigidbody>();
            foreach (var s in shapes)
            {
                if (s.Body != null && !s.Sphere && !s.Collider.isTrigger)
                    tips.Add(s.Body);
            }

            float fastest = 0;
            foreach (var b in bodies)
                fastest = Mathf.Max(fastest, (b.velocity + gravity * dt).magnitude);
            int substeps = Mathf.Clamp(Mathf.CeilToInt(fastest * dt / MaxSubstepMove), 1, 10);
            float h = dt / substeps;

            var touching = new Dictionary<long, Pair>();
            for (int step = 0; step < substeps; step++)
            {
                foreach (var b in bodies)
                {
                    if (b.Simulated)
                        b.Integrate(h, tips.Contains(b));
                }
                foreach (var s in shapes)
                    s.Update();
                // Sorted along x, a shape only meets those that start before it ends.
                shapes.Sort((a, b) => a.Box.min.x.CompareTo(b.Box.min.x));
                for (int i = 0; i < shapes.Count; i++)
                {
                    for (int j = i + 1; j < shapes.Count && shapes[j].Box.min.x <= shapes[i].Box.max.x + Skin; j++)
                        Check(shapes[i], shapes[j], touching);
                }
            }
            foreach (var b in bodies)
                b.EndStep();

            var before = s_Touching;
            s_Touching = touching;
            foreach (var entry in touching)
            {
                if (!before.ContainsKey(entry.Key))
                    Send(entry.Value, true);
            }
            foreach (var entry in before)
            {
                var p = entry.Value;
                if (!touching.ContainsKey(entry.Key) && p.A.Collider.Live && p.B.Collider.Live)
                {
                    if (!p.Trigger)
                    {
                        p.ForA = Describe(p.B, p.A, Vector3.zero, Vector3.zero, p.A.Centre);
                        p.ForB = Describe(p.A, p.B, Vector3.zero, Vector3.zero, p.B.Centre);
                    }
                    Send(p, false);
                }
            }
        }

        static void Check(Shape a, Shape b, Dictionary<long, Pair> touching)
        {
            if (a.Body == null && b.Body == null)
                return;
            if (a.Body != null && ReferenceEquals(a.Body, b.Body))
                return;
            bool trigger = a.Collider.isTrigger || b.Collider.isTrigger;
            bool aMoves = a.Body != null && a.Body.Simulated;
            bool bMoves = b.Body != null && b.Body.Simulated;
            if (!trigger && !aMoves && !bMoves)
                return;
            if (!Overlaps(a, b))
                return;

            long key = Key(a.Collider, b.Collider);
            bool first = !touching.TryGetValue(key, out var pair);
            if (first)
            {
                pair = new Pair { A = a, B = b, Trigger = trigger };
                touching[key] = pair;
            }
            if (trigger)
                return;

            // The blow: along the levelled line between the centres for two moving bodies; along the face
            // normal against something that does not move.
            Vector3 n;
            float depth;
            bool bothMove = aMoves && bMoves;
            if (bothMove)
                CentreLine(a, b, out n, out depth);
            else
                FaceNormal(a, b, out n, out depth);

            var va = aMoves ? a.Body.velocity : a.Body != null ? a.Body.velocity : Vector3.zero;
            var vb = bMoves ? b.Body.velocity : b.Body != null ? b.Body.velocity : Vector3.zero;
            float ia = aMoves ? a.Body.InverseMass : 0f;
            float ib = bMoves ? b.Body.InverseMass : 0f;
            float approach = Vector3.Dot(va - vb, n);
            var impulse = Vector3.zero;
            if (approach > 0)
            {
                // Restitution is the fixed Bounce between two moving bodies and zero otherwise,
                // and there is no friction. Unity takes both from the colliders' physic materials.
                float j = (1f + (bothMove ? Bounce : 0f)) * approach / (ia + ib);
                impulse = n * j;
                if (aMoves)
                    a.Body.Blow(-impulse, a.Box.extents.y, !a.Sphere);
                if (bMoves)
                    b.Body.Blow(impulse, b.Box.extents.y, !b.Sphere);
            }
            if (depth > 0)
            {
                if (aMoves)
                    a.Body.transform.position -= n * (depth * ia / (ia + ib));
                if (bMoves)
                    b.Body.transform.position += n * (depth * ib / (ia + ib));
                a.Update();
                b.Update();
            }
            if (first)
            {
                var point = b.Sphere ? b.Centre - n * b.Radius : b.Box.ClosestPoint(a.Centre);
                pair.ForA = Describe(b, a, vb - va, -impulse, point);
                pair.ForB = Describe(a, b, va - vb, impulse, point);
                pair.ForA.m_Contact.normal = -n;
                pair.ForB.m_Contact.normal = n;
            }
        }

        static bool Overlaps(Shape a, Shape b)
        {
            if (a.Sphere && b.Sphere)
                return (a.Centre - b.Centre).magnitude < a.Radius + b.Radius + Skin;
            if (a.Sphere)
                return b.Box.SqrDistance(a.Centre) < (a.Radius + Skin) * (a.Radius + Skin);
            if (b.Sphere)
                return a.Box.SqrDistance(b.Centre) < (b.Radius + Skin) * (b.Radius + Skin);
            var grown = a.Box;
            grown.Expand(Skin * 2f);
            return grown.Intersects(b.Box);
        }

        // n points from a to b; depth is how far they must move apart along n to stop overlapping.
        static void CentreLine(Shape a, Shape b, out Vector3 n, out float depth)
        {
            var d = b.Centre - a.Centre;
            if (Mathf.Abs(d.y) < new Vector2(d.x, d.z).magnitude)
                d.y = 0f; // side by side: they push each other along the floor
            if (d.sqrMagnitude < 1e-10f)
            {
                FaceNormal(a, b, out n, out depth);
                return;
            }
            n = d.normalized;
            if (a.Sphere && b.Sphere)
            {
                depth = Mathf.Max(0f, a.Radius + b.Radius - Vector3.Dot(b.Centre - a.Centre, n));
                return;
            }
            depth = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(n[i]) < 1e-4f)
                    continue;
                float overlap = a.Box.extents[i] + b.Box.extents[i] - Mathf.Abs(b.Box.center[i] - a.Box.center[i]);
                depth = Mathf.Min(depth, overlap / Mathf.Abs(n[i]));
            }
            depth = Mathf.Max(0f, depth);
        }

        static void FaceNormal(Shape a, Shape b, out Vector3 n, out float depth)
        {
            if (a.Sphere && b.Sphere)
            {
                var d = b.Centre - a.Centre;
                n = d.sqrMagnitude > 1e-10f ? d.normalized : Vector3.up;
                depth = Mathf.Max(0f, a.Radius + b.Radius - d.magnitude);
                return;
            }
            if (a.Sphere || b.Sphere)
            {
                var sphere = a.Sphere ? a : b;
                var box = a.Sphere ? b : a;
                var closest = box.Box.ClosestPoint(sphere.Centre);
                var out_ = sphere.Centre - closest; // from the box out to the sphere
                if (out_.sqrMagnitude > 1e-10f)
                {
                    float dist = out_.magnitude;
                    n = a.Sphere ? -out_ / dist : out_ / dist;
                    depth = Mathf.Max(0f, sphere.Radius - dist);
                    return;
                }
            }
            // Boxes (or a sphere centre inside a box): the axis of least overlap.
            int axis = 1;
            float least = float.MaxValue;
            var ca = a.Sphere ? a.Centre : a.Box.center;
            var ea = a.Sphere ? Vector3.one * a.Radius : a.Box.extents;
            var cb = b.Sphere ? b.Centre : b.Box.center;
            var eb = b.Sphere ? Vector3.one * b.Radius : b.Box.extents;
            for (int i = 0; i < 3; i++)
            {
                float overlap = ea[i] + eb[i] - Mathf.Abs(cb[i] - ca[i]);
                if (overlap < least)
                {
                    least = overlap;
                    axis = i;
                }
            }
            n = Vector3.zero;
            n[axis] = cb[axis] >= ca[axis] ? 1f : -1f;
            depth = Mathf.Max(0f, least);
        }

        static Collision Describe(Shape other, Shape self, Vector3 relativeVelocity, Vector3 impulse, Vector3 point)
        {
            var c = new Collision { collider = other.Collider, rigidbody = other.Body, relativeVelocity = relativeVelocity, impulse = impulse };
            c.m_Contact = new ContactPoint { point = point, thisCollider = self.Collider, otherCollider = other.Collider };
            return c;
        }

        static long Key(Collider a, Collider b)
        {
            long x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
        }

        /// <summary>
        /// Only enter and exit messages are sent. OnCollisionStay and OnTriggerStay, which Unity
        /// sends each fixed step while a contact lasts, never come from this stub.
        /// </summary>
        static void Send(Pair p, bool enter)
        {
            if (p.Trigger)
            {
                string message = enter ? "OnTriggerEnter" : "OnTriggerExit";
                Deliver(p.A, message, p.B.Collider);
                Deliver(p.B, message, p.A.Collider);
            }
            else
            {
                string message = enter ? "OnCollisionEnter" : "OnCollisionExit";
                Deliver(p.A, message, p.ForA);
                Deliver(p.B, message, p.ForB);
            }
        }

        // To every script on the collider's object, and on its body's object when that is another one.
        static void Deliver(Shape s, string message, object arg)
        {
            var targets = new List<GameObject> { s.Collider.gameObject };
            if (s.Body != null && s.Body.gameObject != s.Collider.gameObject)
                targets.Add(s.Body.gameObject);
            foreach (var go in targets)
            {
                if (go == null)
                    continue;
                foreach (var mb in go.GetComponents<MonoBehaviour>())
                    EngineLoop.CallMessage(mb, message, arg);
            }
        }
    }
}
