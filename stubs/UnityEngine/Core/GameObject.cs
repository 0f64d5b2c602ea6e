// Stand-in for Unity's GameObject: components, tag, layer, activation, Find and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A GameObject gets a Transform, or a RectTransform if one is listed, registers with the host,
    /// then adds its other components. AddComponent adds any missing RequireComponent types before
    /// handing the new component to the host for Awake and OnEnable. On activation changes, each
    /// descendant's activeInHierarchy is compared before and after to send OnEnable or OnDisable.
    /// </summary>
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] internal bool m_ActiveSelf = true;
        [NonSerialized] internal int m_Scene;
        [NonSerialized] internal bool m_IsAsset;
        [NonSerialized] internal Transform m_Transform;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = EngineHost.SceneForNewObjects;
            bool rect = components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            AttachComponent(m_Transform);
            EngineHost.RegisterObject(this);
            foreach (Type t in components)
                if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public Transform transform => m_Transform;
        /// <summary>
        /// Any int is kept here, whereas Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        /// <summary>
        /// Any string is accepted, and null becomes Untagged, whereas Unity throws for a tag not
        /// defined in the project; CompareTag likewise just compares strings.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value ?? "Untagged"; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !m_IsAsset && !m_Destroyed && m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        public bool active { get => activeInHierarchy; set => SetActive(value); }
        public SceneManagement.Scene scene => new SceneManagement.Scene(m_Transform.root.gameObject.m_Scene);
        public bool CompareTag(string tag) => m_Tag == tag;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = EngineHost.ActiveStates(this);
            m_ActiveSelf = value;
            EngineHost.ApplyActivation(this, before);
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return m_Transform;
                var rt = new RectTransform();
                rt.CopyFrom(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                rt.m_GameObject = this;
                m_Transform.m_Destroyed = true;
                m_Transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Cloner.InitSerializedFields(c);
            AttachComponent(c);
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && GetComponent(t) == null) AddComponent(t);
            EngineHost.ComponentAdded(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(string type) => m_Components.FirstOrDefault(c => c.GetType().Name == type && !c.m_Destroyed);
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public bool TryGetComponent(Type type, out Component component) { component = GetComponent(type); return component != null; }
        public Component[] GetComponents(Type type) => m_Components.Where(c => type.IsInstanceOfType(c) && !c.m_Destroyed).ToArray();
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }
        public void GetComponents(Type type, List<Component> results) { results.Clear(); results.AddRange(GetComponents(type)); }

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (Transform child in m_Transform.m_Children.ToArray())
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) yield return go;
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy || g.m_IsAsset).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        internal IEnumerable<GameObject> SelfAndAncestors()
        {
            for (Transform t = m_Transform; t != null; t = t.parent) yield return t.gameObject;
        }
        public Component[] GetComponentsInParent(Type type, bool includeInactive = false) =>
            SelfAndAncestors().Where(g => includeInactive || g.activeInHierarchy || g.m_IsAsset).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInParent<T>(includeInactive)); }
        public Component GetComponentInParent(Type type) => GetComponentsInParent(type, false).FirstOrDefault();
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();

        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in m_Components.ToArray())
                if (c is MonoBehaviour && !c.m_Destroyed) received |= Messages.Send(c, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        /// <summary>
        /// The options argument is ignored and no error is ever logged, unlike Unity, which reports
        /// a missing receiver under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (GameObject g in SelfAndAncestors().ToArray()) g.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter) => BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => BroadcastMessage(methodName, null, options);
        /// <summary>
        /// The options argument is ignored here too, so a broadcast that nothing receives logs no
        /// error, unlike Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            foreach (GameObject g in SelfAndDescendants().Where(g => g.activeInHierarchy).ToArray())
                g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }

        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (GameObject root in EngineHost.LiveObjects().Where(g => g.m_Transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    Transform t = parts.Length == 1 ? root.m_Transform : root.m_Transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return EngineHost.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag) => EngineHost.LiveObjects().FirstOrDefault(g => g.m_Tag == tag && g.activeInHierarchy);
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.LiveObjects().Where(g => g.m_Tag == tag && g.activeInHierarchy).ToArray();

        /// <summary>
        /// Only an empty object named after the type is made, whereas Unity adds a mesh, renderer
        /// and collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type) => new GameObject(type.ToString());
    }
}
