// Stand-in for NodeCanvas's BBParameter and BBParameter<T> (plug-in stand-in): a task's input that
// either holds its own value or is bound by name to a variable of the task's blackboard.
using System;
using UnityEngine;

namespace NodeCanvas.Framework
{
    [Serializable]
    public abstract class BBParameter
    {
        public string name;

        public IBlackboard bb { get; set; }
        public bool useBlackboard => !string.IsNullOrEmpty(name);
        public abstract Type varType { get; }

        protected Variable varRef => useBlackboard && bb != null ? bb.GetVariable(name) : null;
    }

    [Serializable]
    public class BBParameter<T> : BBParameter
    {
        private T _value;

        public BBParameter() { }
        public BBParameter(T value) { _value = value; }

        public override Type varType => varRef?.varType ?? typeof(T);

        public T value
        {
            get
            {
                if (!useBlackboard)
                    return _value;
                var v = varRef;
                return v != null && v.TryGet(out T result) ? result : default;
            }
            set
            {
                if (!useBlackboard || bb == null)
                {
                    _value = value;
                    return;
                }

                var v = varRef ?? bb.AddVariable(name, typeof(T));
                if (v.varType.IsAssignableFrom(typeof(T)) || (value == null && !v.varType.IsValueType))
                    v.value = value;
                else
                    Debug.LogWarning("BBParameter: can't write " + typeof(T).Name + " into variable '" + name + "' of " + v.varType.Name);
            }
        }

        public static implicit operator BBParameter<T>(T value) => new BBParameter<T>(value);

        public override string ToString()
        {
            if (useBlackboard)
                return "$" + name;
            return _value == null ? "null" : _value.ToString();
        }
    }
}
