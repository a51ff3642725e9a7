// Stand-in for UnityEngine.Rigidbody (Unity physics): a body that Physics moves each fixed step by its velocity
// (and gravity), slowed by drag; its rotation follows angularVelocity, slowed by angularDrag. A kinematic body is
// only moved by its transform.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
    }

    public class Rigidbody : Component
    {
        [NonSerialized] Vector3 m_Velocity;
        [NonSerialized] Vector3 m_AngularVelocity;
        [NonSerialized] Vector3 m_Acceleration;
        [NonSerialized] Vector3 m_AngularAcceleration;
        [NonSerialized] bool m_Sleeping;

        public Rigidbody() { Physics.Register(this); }

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public float maxAngularVelocity { get; set; } = 7f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_Sleeping = false; } }
        public Vector3 angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_Sleeping = false; } }

        float Mass { get { return mass > 0 ? mass : 1f; } }

        internal bool Simulated
        {
            get { return !isKinematic && !m_Destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        internal float InverseMass { get { return Simulated ? 1f / Mass : 0f; } }

        // Lying at 90 degrees from upright (a toppled body).
        internal bool Lying { get { return Vector3.Angle(transform.up, Vector3.up) >= 89.9f; } }

        // A blow: the change of velocity, and for a body that can tip over, a spin about the horizontal axis
        // across the blow, so that its top falls away from it.
        internal void Blow(Vector3 impulse, float lever, bool tips)
        {
            m_Sleeping = false;
            var dv = impulse / Mass;
            m_Velocity += dv;
            if (tips && !Lying)
                m_AngularVelocity += Vector3.Cross(Vector3.up, dv) / Mathf.Max(lever, 0.05f);
        }

        internal void Integrate(float dt, bool tips)
        {
            if (m_Sleeping)
                return;
            var v = m_Velocity + m_Acceleration * dt;
            if (useGravity)
                v += Physics.gravity * dt;
            v *= 1f / (1f + drag * dt);
            var w = (m_AngularVelocity + m_AngularAcceleration * dt) * (1f / (1f + angularDrag * dt));
            var c = constraints;
            if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
            if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
            if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
            if ((c & RigidbodyConstraints.FreezeRotationX) != 0) w.x = 0;
            if ((c & RigidbodyConstraints.FreezeRotationY) != 0) w.y = 0;
            if ((c & RigidbodyConstraints.FreezeRotationZ) != 0) w.z = 0;
            w = Vector3.ClampMagnitude(w, maxAngularVelocity);
            m_Velocity = v;
            m_AngularVelocity = w;

            var t = transform;
            t.position += v * dt;
            float speed = w.magnitude;
            if (speed > 1e-6f)
            {
                t.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, w / speed) * t.rotation;
                if (tips && Lying)
                {
                    // Toppled: it lies flat at 90 degrees and stops turning.
                    var up = t.up;
                    var flat = new Vector3(up.x, 0f, up.z);
                    if (flat.sqrMagnitude < 1e-8f)
                        flat = Vector3.Cross(w, Vector3.up);
                    t.rotation = Quaternion.FromToRotation(up, flat.normalized) * t.rotation;
                    m_AngularVelocity = Vector3.zero;
                }
            }
        }

        internal void EndStep() { m_Acceleration = m_AngularAcceleration = Vector3.zero; }
    }
}
