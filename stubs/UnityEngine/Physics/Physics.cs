// Stand-in for Unity's Physics (engine stand-in): queries over collider world bounds with layer
// masks, and the fixed step that moves rigidbodies and sends the trigger and collision messages.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Answers ray, sphere-cast and overlap queries against each live collider's world bounding
    /// box. Each fixed step it moves rigidbodies, pairs overlapping boxes and sends Enter, Stay and
    /// Exit messages from how the pairs changed since the last step. Unlike Unity, every collider
    /// shape counts as its box, and bodies never push one another apart.
    /// </summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 4;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = -1;
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool autoSyncTransforms;
        static readonly int[] s_LayerIgnores = new int[32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore) { s_LayerIgnores[layer1] |= 1 << layer2; s_LayerIgnores[layer2] |= 1 << layer1; }
            else { s_LayerIgnores[layer1] &= ~(1 << layer2); s_LayerIgnores[layer2] &= ~(1 << layer1); }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) => (s_LayerIgnores[layer1] & (1 << layer2)) != 0;

        internal static List<Collider> Live(int mask, QueryTriggerInteraction q)
        {
            // UseGlobal always hits triggers here, while Unity follows its queriesHitTriggers
            // setting, which only starts out true.
            bool triggers = q == QueryTriggerInteraction.Collide || q == QueryTriggerInteraction.UseGlobal;
            var list = new List<Collider>();
            foreach (Collider c in EngineHost.s_Colliders)
                if (!c.m_Destroyed && c.enabled && (mask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger) && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        static List<RaycastHit> Cast(Vector3 origin, float radius, Vector3 direction, float maxDistance, int mask, QueryTriggerInteraction q, bool keepStartOverlaps)
        {
            var hits = new List<RaycastHit>();
            var ray = new Ray(origin, direction);
            foreach (Collider c in Live(mask, q))
            {
                Bounds b = c.bounds;
                // Unity tests the real collider shape. Here every shape is its bounding box grown
                // by the radius, so a ray crossing a sphere collider's box corner still hits, and
                // the normal is always a box axis.
                b.Expand(radius * 2f);
                if (b.Contains(origin))
                {
                    if (keepStartOverlaps) hits.Add(new RaycastHit { m_Collider = c, m_Normal = -ray.direction });
                    continue;
                }
                if (!b.IntersectRay(ray, out float d) || d > maxDistance) continue;
                Vector3 p = ray.GetPoint(d), n = Vector3.zero;
                Vector3 lo = b.min, hi = b.max;
                float best = float.MaxValue;
                for (int i = 0; i < 3; i++)
                {
                    float dl = Mathf.Abs(p[i] - lo[i]), dh = Mathf.Abs(p[i] - hi[i]);
                    if (dl < best) { best = dl; n = Vector3.zero; n[i] = -1f; }
                    if (dh < best) { best = dh; n = Vector3.zero; n[i] = 1f; }
                }
                hits.Add(new RaycastHit { m_Collider = c, m_Distance = d, m_Point = p - n * radius, m_Normal = n });
            }
            return hits;
        }

        static bool Nearest(List<RaycastHit> hits, out RaycastHit hit)
        {
            hit = default;
            if (hits.Count == 0) return false;
            hit = hits[0];
            foreach (RaycastHit h in hits) if (h.distance < hit.distance) hit = h;
            return true;
        }

        static int Fill<T>(List<T> found, T[] results)
        {
            int n = Mathf.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(origin, direction, out _, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false).ToArray();

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => RaycastAll(ray.origin, ray.direction, maxDistance, layerMask, queryTriggerInteraction);

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Cast(origin, 0f, direction, maxDistance, layerMask, queryTriggerInteraction, false), results);

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Nearest(Cast(ray.origin, radius, ray.direction, maxDistance, layerMask, queryTriggerInteraction, false), out hitInfo);

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true).ToArray();

        public static int SphereCastNonAlloc(Vector3 origin, float radius, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Cast(origin, radius, direction, maxDistance, layerMask, queryTriggerInteraction, true), results);

        static List<Collider> Overlap(Vector3 position, float radius, int mask, QueryTriggerInteraction q)
        {
            var found = new List<Collider>();
            foreach (Collider c in Live(mask, q))
                if (c.bounds.SqrDistance(position) <= radius * radius) found.Add(c);
            return found;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Overlap(position, radius, layerMask, queryTriggerInteraction).ToArray();

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Fill(Overlap(position, radius, layerMask, queryTriggerInteraction), results);

        sealed class Pair
        {
            public Collider a, b;
            public bool trigger;
        }

        static Dictionary<(int, int), Pair> s_Pairing = new Dictionary<(int, int), Pair>();

        internal static void Step(float dt)
        {
            // Bodies move only by their own velocity and no contact is resolved, so unlike Unity
            // two solid bodies pass through each other and only get messages.
            foreach (Rigidbody rb in Object.FindObjectsOfType<Rigidbody>()) { rb.Step(dt); rb.Settle(); }
            foreach (ConfigurableJoint j in Object.FindObjectsOfType<ConfigurableJoint>()) j.Hold();
            List<Collider> cols = Live(AllLayers, QueryTriggerInteraction.Collide);
            var boxes = new Bounds[cols.Count];
            var order = new int[cols.Count];
            for (int i = 0; i < cols.Count; i++) { boxes[i] = cols[i].bounds; order[i] = i; }
            System.Array.Sort(order, (x, y) => boxes[x].min.x.CompareTo(boxes[y].min.x));
            var now = new Dictionary<(int, int), Pair>();
            for (int i = 0; i < order.Length; i++)
            {
                Collider a = cols[order[i]];
                Bounds ba = boxes[order[i]];
                for (int k = i + 1; k < order.Length && boxes[order[k]].min.x <= ba.max.x; k++)
                {
                    Collider b = cols[order[k]];
                    if (!ba.Intersects(boxes[order[k]]) || GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ra == rb) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    if (trigger ? ra == null && rb == null : (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
                    int ia = a.GetInstanceID(), ib = b.GetInstanceID();
                    var key = ia < ib ? (ia, ib) : (ib, ia);
                    now[key] = new Pair { a = a, b = b, trigger = trigger };
                }
            }
            var live = new HashSet<Collider>(cols);
            Dictionary<(int, int), Pair> before = s_Pairing;
            s_Pairing = now;
            foreach (var pair in now)
            {
                bool stay = before.TryGetValue(pair.Key, out Pair old) && old.trigger == pair.Value.trigger;
                if (stay && Asleep(pair.Value.a) && Asleep(pair.Value.b)) continue;
                Tell(pair.Value, stay ? "Stay" : "Enter");
            }
            foreach (var pair in before)
                if (!now.ContainsKey(pair.Key) && live.Contains(pair.Value.a) && live.Contains(pair.Value.b)) Tell(pair.Value, "Exit");
            ParticleSystem.Collide();
        }

        static bool Asleep(Collider c) => c.attachedRigidbody == null || c.attachedRigidbody.sleeping;

        static void Tell(Pair t, string phase)
        {
            if (t.trigger)
            {
                Send(t.a, "OnTrigger" + phase, t.b);
                Send(t.b, "OnTrigger" + phase, t.a);
            }
            else
            {
                Send(t.a, "OnCollision" + phase, Hit(t.a, t.b));
                Send(t.b, "OnCollision" + phase, Hit(t.b, t.a));
            }
        }

        static Collision Hit(Collider self, Collider other)
        {
            Bounds a = self.bounds, b = other.bounds;
            // Unity reports real contact points and normals, while here there is one contact at
            // the centre of the two boxes' overlap.
            var contact = new ContactPoint { m_Point = (Vector3.Max(a.min, b.min) + Vector3.Min(a.max, b.max)) * 0.5f };
            return new Collision { m_Collider = other, m_Contacts = new[] { contact } };
        }

        static void Send(Collider to, string message, object arg)
        {
            if (to == null) return;
            to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            Rigidbody rb = to.attachedRigidbody;
            if (rb != null && rb.gameObject != to.gameObject) rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }
    }

    public static partial class EngineHost
    {
        static partial void StepPhysics() => Physics.Step(Time.fixedDeltaTime);
    }
}
