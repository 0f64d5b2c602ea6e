// Stand-in for Unity's Object: names, instance ids, the engine's null for destroyed objects,
// Destroy, Instantiate as a deep clone, DontDestroyOnLoad and FindObjectOfType(s).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public class UnassignedReferenceException : SystemException { public UnassignedReferenceException(string message) : base(message) { } }

    [Serializable]
    public class Object
    {
        static int s_nextId;
        [NonSerialized] internal int m_InstanceID = ++s_nextId;
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] internal bool m_DestroyQueued;
        string m_Name = "";

        /// <summary>
        /// Destroyed objects still report their name here, whereas Unity throws
        /// MissingReferenceException when a destroyed object's name is read or set.
        /// </summary>
        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => m_InstanceID;
        public override int GetHashCode() => m_InstanceID;
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        static bool IsAlive(Object o) => !ReferenceEquals(o, null) && !o.m_Destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = !IsAlive(x), yNull = !IsAlive(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) => !(x == y);
        public static implicit operator bool(Object exists) => IsAlive(exists);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (!IsAlive(obj)) return;
            if (t > 0f) { EngineHost.DestroyLater(obj, Time.time + t); return; }
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            EngineHost.QueueDestroy(obj);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// allowDestroyingAssets is ignored here, so anything alive is destroyed. Unity refuses to
        /// destroy an asset with an error unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsAlive(obj)) EngineHost.DestroyNow(obj);
        }
        public static void DestroyObject(Object obj) => Destroy(obj);
        public static void DestroyObject(Object obj, float t) => Destroy(obj, t);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Given a child object, this marks its whole root hierarchy as kept across loads.
            // Unity only accepts root GameObjects, or components on them, and warns otherwise.
            if (go != null) go.transform.root.gameObject.m_Scene = SceneManagement.SceneManager.DontDestroyOnLoadHandle;
        }

        public static Object Instantiate(Object original) => Cloner.Clone(original, null, false, null, null);
        public static Object Instantiate(Object original, Transform parent) => Cloner.Clone(original, parent, false, null, null);
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Clone(original, parent, instantiateInWorldSpace, null, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, null, true, position, rotation);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Clone(original, parent, true, position, rotation);
        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Instantiate((Object)original, parent);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Instantiate((Object)original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Instantiate((Object)original, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Instantiate((Object)original, position, rotation, parent);

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);
        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);
        public static Object FindObjectOfType(Type type, bool includeInactive) => EngineHost.FindObjects(type, includeInactive).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => EngineHost.FindObjects(typeof(T), false).Cast<T>().ToArray();
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => EngineHost.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();
        public static Object[] FindObjectsOfType(Type type) => EngineHost.FindObjects(type, false).ToArray();
        public static Object[] FindObjectsOfType(Type type, bool includeInactive) => EngineHost.FindObjects(type, includeInactive).ToArray();
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => EngineHost.FindObjects(typeof(T), true).Cast<T>().ToArray();
    }
}
