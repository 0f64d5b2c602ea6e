// Stand-in for NodeCanvas's blackboard Variable and Variable<T> (plug-in stand-in).
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    // Serializable with serialized fields, so Instantiate copies a blackboard's variables.
    [Serializable]
    public abstract class Variable
    {
        [SerializeField]
        private string _name;

        public string name
        {
            get => _name;
            set => _name = value;
        }

        public abstract Type varType { get; }

        public object value
        {
            get => objectValue;
            set => objectValue = value;
        }

        protected abstract object objectValue { get; set; }

        // Reads the value as T: the value itself, or a position or component taken from a scene object.
        internal bool TryGet<T>(out T result)
        {
            object v = objectValue;
            if (v is T t)
            {
                result = t;
                return true;
            }

            if (v is GameObject go && go != null)
                v = go.transform;

            if (v is Component c && c != null)
            {
                if (typeof(T) == typeof(Vector3))
                {
                    result = (T)(object)c.transform.position;
                    return true;
                }

                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    result = (T)(object)c.GetComponent(typeof(T));
                    return true;
                }
            }

            result = default;
            return v == null && !typeof(T).IsValueType;
        }

        public override string ToString() => name;
    }

    [Serializable]
    public class Variable<T> : Variable
    {
        [SerializeField]
        private T _value;

        public override Type varType => typeof(T);

        /// <summary>
        /// Get and set only read and store the field; NodeCanvas's Variable&lt;T&gt; can also bind
        /// to a member of an object and raise onValueChanged on a set, which this stub does not do.
        /// </summary>
        public new T value
        {
            get => _value;
            set => _value = value;
        }

        protected override object objectValue
        {
            get => _value;
            set => _value = value == null ? default : (T)value;
        }
    }
}
