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
        private Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();

        public Variable GetVariable(string varName, Type ofType = null)
        {
            if (varName == null || !_variables.TryGetValue(varName, out var v))
                return null;
            return ofType == null || ofType.IsAssignableFrom(v.varType) ? v : null;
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
            _variables[varName] = v;
            return v;
        }
    }
}
