// Stand-in for the engine's script messages: methods found by name with any access.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Find(Type type, string name)
        {
            if (s_Cache.TryGetValue((type, name), out var found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Exists(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return s_Cache[(type, name)] = list.ToArray();
        }

        internal static bool Has(object target, string name) => Find(target.GetType(), name).Length > 0;

        // Calls the message on the target; returns whether a receiver was found.
        internal static bool Send(object target, string name, object arg)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo m = Array.Find(ms, x => x.GetParameters().Length == 1 && (arg == null ? !x.GetParameters()[0].ParameterType.IsValueType : x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
                ?? Array.Find(ms, x => x.GetParameters().Length == 0);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is System.Collections.IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static object Invoke(object target, string name, object arg)
        {
            MethodInfo[] ms = Find(target.GetType(), name);
            if (ms.Length == 0) return null;
            MethodInfo m = ms[0];
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }
    }
}
