// Stand-in for Unity's Collider, the kinds the scripts use and PhysicMaterial (engine stand-in): each gives its world bounds.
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

        /// <summary>
        /// Unity gives empty bounds for a disabled collider or an inactive object; these bounds
        /// ignore enabled.
        /// </summary>
        public Bounds bounds => WorldBounds();

        /// <summary>
        /// A collider kind that does not override this reports a zero-size box at its transform
        /// position, unlike Unity, which bounds its actual shape.
        /// </summary>
        internal virtual Bounds WorldBounds() => new Bounds(transform.position, Vector3.zero);

        internal Bounds WorldBox(Vector3 size)
        {
            Vector3 e = size * 0.5f;
            Matrix4x4 m = transform.localToWorldMatrix;
            var b = new Bounds(transform.position, Vector3.zero);
            for (int i = 0; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override Bounds WorldBounds() => WorldBox(size);
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        internal override Bounds WorldBounds()
        {
            Vector3 l = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(l.x), Mathf.Max(Mathf.Abs(l.y), Mathf.Abs(l.z)));
            return new Bounds(transform.position, Vector3.one * (r * 2f));
        }
    }

    public class PhysicMaterial : Object
    {
        internal bool instanced;
        public float bounciness;

        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        internal PhysicMaterial(PhysicMaterial from)
        {
            name = from.name + " (Instance)";
            bounciness = from.bounciness;
            instanced = true;
        }
    }
}
