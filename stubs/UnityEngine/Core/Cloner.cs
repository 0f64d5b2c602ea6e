// Instantiate's deep clone: a GameObject with its children and components, their serialized fields
// copied and references inside the original pointed at the clone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                var map0 = new Dictionary<object, object>();
                Object copy = (Object)CreateLike(original);
                CopyFields(original, copy, map0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) ScriptableObject.s_Instances.Add(so);
                return copy;
            }
            EngineHost.BeginDefer();
            var map = new Dictionary<object, object>();
            GameObject clone = CreateHierarchy(sourceGo, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c) CopyFields(c, pair.Value, map);
            clone.name = sourceGo.name + "(Clone)";
            Transform t = clone.transform;
            if (parent != null) t.SetParent(parent, worldSpace);
            if (position.HasValue) { t.position = position.Value; t.rotation = rotation.Value; }
            if (!sourceGo.m_IsAsset && parent == null) clone.m_Scene = SceneManagement.SceneManager.SceneForNewObjects;
            EngineHost.EndDefer();
            return (Object)map[original];
        }

        static GameObject CreateHierarchy(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_ActiveSelf = source.m_ActiveSelf;
            go.tag = source.tag;
            go.layer = source.layer;
            go.isStatic = source.isStatic;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.m_Components)
                if (!(c is Transform) && !c.m_Destroyed)
                {
                    var copy = (Component)CreateLike(c);
                    go.AttachComponent(copy);
                    map[c] = copy;
                }
            // The clone's scripts wake in the order its objects are made: an object's before its children's.
            foreach (Component c in go.m_Components.ToArray())
                if (!(c is Transform)) EngineHost.ComponentAdded(c);
            foreach (Transform child in source.transform.m_Children)
            {
                GameObject cg = CreateHierarchy(child.gameObject, map);
                cg.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cg.transform);
            }
            return go;
        }

        static object CreateLike(object o)
        {
            try { return Activator.CreateInstance(o.GetType(), true); }
            catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(o.GetType()); }
        }

        // The engine's serializer keeps no dictionaries, sets or other collections but arrays and
        // List<T>: a clone keeps what its own constructor put there.
        static bool Serialized(FieldInfo f) =>
            !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral &&
            !(f.FieldType.Namespace?.StartsWith("System.Collections") == true && !(f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))) &&
            (f.DeclaringType.Assembly == s_Engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true));

        // As the engine's serializer does for a new script: null serialized strings, arrays, lists and
        // serializable classes get empty values.
        internal static void InitSerializedFields(object o, int depth = 0)
        {
            if (depth > 4) return;
            for (Type t = o.GetType(); t != null && t.Assembly != s_Engine; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                {
                    if (!Serialized(f) || f.GetValue(o) != null) continue;
                    Type ft = f.FieldType;
                    object v = null;
                    if (ft == typeof(string)) v = "";
                    else if (ft.IsArray && ft.GetArrayRank() == 1) v = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) v = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !ft.IsAbstract && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft)
                             && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && ft != t)
                    {
                        v = Activator.CreateInstance(ft);
                        InitSerializedFields(v, depth + 1);
                    }
                    if (v != null) f.SetValue(o, v);
                }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (Serialized(f))
                        f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || depth > 8) return v;
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType) return v;
            if (v is Object) return map.TryGetValue(v, out object m) ? m : v;
            // Delegates are copied with their targets inside the original pointed at the clone.
            // Unity's serializer does not keep plain C# delegates, so a Unity clone has whatever
            // its constructor set.
            if (v is Delegate d) return RemapDelegate(d, map);
            if (map.TryGetValue(v, out object seen)) return seen;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = copy;
                for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                map[v] = list;
                foreach (object e in (IList)v) list.Add(CopyValue(e, map, depth + 1));
                return list;
            }
            if (t.IsSerializable || t.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = CreateLike(v);
                // Through the map, two fields that held one instance share a single copy in the
                // clone. Unity's serializer, short of SerializeReference, gives each field its own
                // copy.
                map[v] = copy;
                CopyFields(v, copy, map);
                return copy;
            }
            // An instance of a class without Serializable is shared with the original here. In
            // Unity the clone keeps what its own constructor put in that field.
            return v;
        }

        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate p = part.Target != null && map.TryGetValue(part.Target, out object target)
                    ? Delegate.CreateDelegate(part.GetType(), target, part.Method)
                    : part;
                result = Delegate.Combine(result, p);
            }
            return result;
        }
    }
}
