// Stand-in for Unity's Collision, ContactPoint, RaycastHit and joints (engine stand-in).
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct ContactPoint
    {
        internal Vector3 m_Point;
        public Vector3 point => m_Point;
    }

    public class Collision
    {
        internal Collider m_Collider;
        internal ContactPoint[] m_Contacts;
        public Collider collider => m_Collider;
        public Rigidbody rigidbody => m_Collider.attachedRigidbody;
        /// <summary>
        /// gameObject and transform come from the collider here; Unity takes them from the attached
        /// rigidbody when there is one.
        /// </summary>
        public GameObject gameObject => m_Collider.gameObject;
        public Transform transform => m_Collider.transform;
        public ContactPoint[] contacts => m_Contacts;
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        internal Vector3 m_Point, m_Normal;
        internal float m_Distance;
        public Collider collider => m_Collider;
        public Vector3 point => m_Point;
        public Vector3 normal => m_Normal;
        public float distance => m_Distance;
        /// <summary>
        /// Gives the collider's own transform even when a rigidbody holds it; Unity returns the
        /// rigidbody's transform then.
        /// </summary>
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public struct SoftJointLimit
    {
        public float limit;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
    }

    public class ConfigurableJoint : Joint
    {
        public SoftJointLimit linearLimit;

        internal void Hold()
        {
            Rigidbody self = GetComponent<Rigidbody>();
            if (connectedBody == null || self == null || linearLimit.limit <= 0f) return;
            Vector3 d = self.position - connectedBody.position;
            float over = d.magnitude - linearLimit.limit;
            if (over <= 0f) return;
            Vector3 n = d.normalized;
            bool moveSelf = !self.isKinematic, moveOther = !connectedBody.isKinematic;
            if (!moveSelf && !moveOther) return;
            float share = moveSelf && moveOther ? 0.5f : 1f;
            if (moveSelf) { self.position -= n * (over * share); self.velocity -= n * Mathf.Max(0f, Vector3.Dot(self.velocity, n)); }
            if (moveOther) { connectedBody.position += n * (over * share); connectedBody.velocity -= n * Mathf.Min(0f, Vector3.Dot(connectedBody.velocity, n)); }
        }
    }
}
