// Stand-in for UnityEngine.Rigidbody (Unity physics): a body that Physics moves each fixed step by its velocity
// (and gravity), slowed by drag; its rotation follows angularVelocity, slowed by angularDrag. A kinematic body is
// only moved by its transform or MovePosition. Forces act with the mass; torques with the mass as inertia.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126,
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

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            m_Sleeping = false;
            if (mode == ForceMode.Force)
                m_Acceleration += force / Mass;
            else if (mode == ForceMode.Acceleration)
                m_Acceleration += force;
            else if (mode == ForceMode.Impulse)
                m_Velocity += force / Mass;
            else
                m_Velocity += force;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
                return;
            m_Sleeping = false;
            if (mode == ForceMode.Force)
                m_AngularAcceleration += torque / Mass;
            else if (mode == ForceMode.Acceleration)
                m_AngularAcceleration += torque;
            else if (mode == ForceMode.Impulse)
                m_AngularVelocity += torque / Mass;
            else
                m_AngularVelocity += torque;
        }

        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rotation) { transform.rotation = rotation; }

        public void Sleep()
        {
            m_Velocity = m_AngularVelocity = Vector3.zero;
            m_Sleeping = true;
        }

        public void WakeUp() { m_Sleeping = false; }
        public bool IsSleeping() { return m_Sleeping; }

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
