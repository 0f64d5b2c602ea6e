using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Start
{
    // What the editor's scenes would hold, made in code: child objects for a script's object fields,
    // and buttons whose click calls the script's handler.
    public static partial class Scenes
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        // Fills the script's empty serialized fields that hold a component, a GameObject or a plain
        // engine asset with a child object (or a blank asset) named after the field.
        static T Wire<T>(T script, params string[] skip) where T : Component
        {
            for (Type t = script.GetType(); t != null && t.Assembly != typeof(Component).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsInitOnly || skip.Contains(f.Name) || !(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.GetValue(script) as UnityEngine.Object) continue;
                    Type ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(GameObject)) value = Node(f.Name, script.transform);
                    else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Transform) && ft != typeof(RectTransform)) value = Node(f.Name, script.transform, ft).GetComponent(ft);
                    else if (ft == typeof(Transform) || ft == typeof(RectTransform)) value = Node(f.Name, script.transform).transform;
                    else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft.GetConstructor(Type.EmptyTypes) != null && ft.Assembly == typeof(Component).Assembly)
                        value = Activator.CreateInstance(ft);
                    if (value != null) f.SetValue(script, value);
                }
            return script;
        }

        // A button named after each handler of the script, as the scene's onClick would call it.
        static void Buttons(Component script, params string[] handlers)
        {
            foreach (string h in handlers)
            {
                MethodInfo m = script.GetType().GetMethod(h, Fields, null, Type.EmptyTypes, null);
                var button = Node(h, script.transform, typeof(Button)).GetComponent<Button>();
                button.onClick.AddListener((UnityAction)Delegate.CreateDelegate(typeof(UnityAction), script, m));
            }
        }
    }
}
