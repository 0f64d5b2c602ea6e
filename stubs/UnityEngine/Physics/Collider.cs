// Stand-in for Unity's Collider and its kinds (engine stand-in): each gives its world bounds.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial sharedMaterial;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();

        public PhysicMaterial material
        {
            get
            {
                if (sharedMaterial == null) sharedMaterial = new PhysicMaterial();
                else if (!sharedMaterial.instanced) sharedMaterial = new PhysicMaterial(sharedMaterial);
                return sharedMaterial;
            }
            set => sharedMaterial = value;
        }

        public Bounds bounds => WorldBounds();

        internal virtual Bounds WorldBounds() => LocalBox(out Vector3 c, out Vector3 size) ? WorldBox(c, size) : new Bounds(transform.position, Vector3.zero);

        internal virtual bool LocalBox(out Vector3 center, out Vector3 size)
        {
            center = Vector3.zero;
            size = Vector3.zero;
            return false;
        }

        Bounds WorldBox(Vector3 c, Vector3 size)
        {
            Vector3 e = size * 0.5f;
            var b = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = size;
            return true;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 l = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(l.x), Mathf.Max(Mathf.Abs(l.y), Mathf.Abs(l.z)));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (r * 2f));
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;
        public int direction = 1;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = center;
            s = Vector3.one * (radius * 2f);
            s[direction] = Mathf.Max(height, radius * 2f);
            return true;
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
        public bool convex;

        internal override bool LocalBox(out Vector3 c, out Vector3 s)
        {
            c = sharedMesh != null ? sharedMesh.bounds.center : Vector3.zero;
            s = sharedMesh != null ? sharedMesh.bounds.size : Vector3.zero;
            return sharedMesh != null;
        }
    }

    public class PhysicMaterial : Object
    {
        internal bool instanced;
        public float bounciness;
        public float dynamicFriction = 0.6f;
        public float staticFriction = 0.6f;

        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        internal PhysicMaterial(PhysicMaterial from)
        {
            name = from.name + " (Instance)";
            bounciness = from.bounciness;
            dynamicFriction = from.dynamicFriction;
            staticFriction = from.staticFriction;
            instanced = true;
        }
    }
}
