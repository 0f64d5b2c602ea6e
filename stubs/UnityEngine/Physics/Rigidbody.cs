// Stand-in for Unity's Rigidbody (engine stand-in): moved by its velocity each fixed step.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Forces and moves are kept pending until Step applies them on the fixed step, which then adds
    /// gravity, drag and constraints. Unlike Unity, torque is divided by mass rather than the
    /// inertia tensor, and nothing resolves contacts.
    /// </summary>
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
        FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float drag;
        public float angularDrag = 0.05f;
        public RigidbodyConstraints constraints;
        /// <summary>
        /// Nothing here reads this, so the transform always jumps by whole steps, while Unity
        /// smooths it between physics steps when this is set.
        /// </summary>
        public RigidbodyInterpolation interpolation;
        float m_Mass = 1f;
        Vector3 m_Push, m_Spin;
        Vector3? m_MoveTo;
        Quaternion? m_TurnTo;
        Vector3 m_LastPosition;
        Quaternion m_LastRotation;
        int m_StillSteps;

        // As the engine puts a body to sleep, whose pairs then send no Stay messages: a kinematic body (as one made
        // kinematic) at a step that leaves it where it was, any other once it has kept still for the wake counter's 0.4 s.
        internal bool sleeping => m_StillSteps >= (isKinematic ? 1 : 20);

        internal void Settle()
        {
            bool still = transform.position == m_LastPosition && transform.rotation == m_LastRotation && (isKinematic || velocity == Vector3.zero && angularVelocity == Vector3.zero);
            m_StillSteps = still ? m_StillSteps + 1 : 0;
            m_LastPosition = transform.position;
            m_LastRotation = transform.rotation;
        }

        public float mass { get => m_Mass; set => m_Mass = Mathf.Max(value, 1e-7f); }
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public Quaternion rotation { get => transform.rotation; set => transform.rotation = value; }

        static Vector3 Change(Vector3 f, ForceMode mode, float m)
        {
            switch (mode)
            {
                case ForceMode.Force: return f * (Time.fixedDeltaTime / m);
                case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
                case ForceMode.Impulse: return f / m;
                default: return f;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) => m_Push += Change(force, mode, mass);
        public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force) => AddForce(transform.rotation * force, mode);
        public void AddRelativeForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddRelativeForce(new Vector3(x, y, z), mode);
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => m_Spin += Change(torque, mode, mass);
        public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force) => AddTorque(transform.rotation * torque, mode);

        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - transform.position, force), mode);
        }

        public void MovePosition(Vector3 position) => m_MoveTo = position;
        public void MoveRotation(Quaternion rot) => m_TurnTo = rot;

        internal void Step(float dt)
        {
            if (m_MoveTo.HasValue) { transform.position = m_MoveTo.Value; m_MoveTo = null; }
            if (m_TurnTo.HasValue) { transform.rotation = m_TurnTo.Value; m_TurnTo = null; }
            if (isKinematic) { m_Push = m_Spin = Vector3.zero; return; }
            velocity += m_Push;
            angularVelocity += m_Spin;
            m_Push = m_Spin = Vector3.zero;
            if (useGravity) velocity += Physics.gravity * dt;
            velocity *= 1f / (1f + drag * dt);
            angularVelocity *= 1f / (1f + angularDrag * dt);
            velocity = Freeze(velocity, (int)constraints >> 1);
            angularVelocity = Freeze(angularVelocity, (int)constraints >> 4);
            transform.position += velocity * dt;
            float deg = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
            if (deg > 0f) transform.rotation = Quaternion.AngleAxis(deg, angularVelocity.normalized) * transform.rotation;
        }

        static Vector3 Freeze(Vector3 v, int axes)
        {
            if ((axes & 1) != 0) v.x = 0f;
            if ((axes & 2) != 0) v.y = 0f;
            if ((axes & 4) != 0) v.z = 0f;
            return v;
        }
    }
}
