// Stand-in for NodeCanvas's IBlackboard and Blackboard component (plug-in stand-in): named, typed
// variables that graphs, tasks and the game's scripts share.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public interface IBlackboard
    {
        Variable GetVariable(string varName, Type ofType = null);
        Variable<T> GetVariable<T>(string varName);
        T GetValue<T>(string varName);
        Variable SetValue(string varName, object value);
        Variable AddVariable(string varName, Type type);
    }

    public class Blackboard : MonoBehaviour, IBlackboard
    {
        [SerializeField]
        private List<Variable> _variables = new List<Variable>();

        public Variable GetVariable(string varName, Type ofType = null)
        {
            var v = _variables.Find(x => x.name == varName);
            return v != null && (ofType == null || ofType.IsAssignableFrom(v.varType)) ? v : null;
        }

        public Variable<T> GetVariable<T>(string varName) => GetVariable(varName, typeof(T)) as Variable<T>;

        public T GetValue<T>(string varName)
        {
            var v = GetVariable(varName);
            return v != null && v.TryGet(out T result) ? result : default;
        }

        // Adds the variable, typed by the value, when the blackboard lacks it.
        public Variable SetValue(string varName, object value)
        {
            var v = GetVariable(varName) ?? AddVariable(varName, value?.GetType() ?? typeof(object));
            v.value = value;
            return v;
        }

        // A variable of the same name is replaced.
        public Variable AddVariable(string varName, Type type)
        {
            var v = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            v.name = varName;
            _variables.RemoveAll(x => x.name == varName);
            _variables.Add(v);
            return v;
        }
    }
}
