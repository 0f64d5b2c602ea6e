// Stand-in for Unity's ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> s_Instances = new List<ScriptableObject>();

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            Cloner.InitSerializedFields(so);
            s_Instances.Add(so);
            Messages.Send(so, "Awake", null);
            Messages.Send(so, "OnEnable", null);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(className);
                if (t != null) return CreateInstance(t);
            }
            return null;
        }
        /// <summary>
        /// An empty body in this stub, so nothing is marked dirty, unlike Unity, where this marks
        /// the asset dirty in the editor.
        /// </summary>
        public void SetDirty() { }
    }
}
