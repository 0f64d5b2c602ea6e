// Stand-in for NodeCanvas's Task, ActionTask(<T>) and ConditionTask(<T>) (plug-in stand-in): the
// life cycle a graph drives (OnInit once, OnExecute/OnUpdate/OnStop/OnPause, OnCheck).
using System;
using System.Collections.Generic;
using System.Reflection;
using ParadoxNotion.Design;
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Task
    {
        private static readonly Dictionary<Type, FieldInfo[]> ParameterFields = new Dictionary<Type, FieldInfo[]>();

        private bool _initialized;
        private bool _agentFound;
        private string _initError;

        internal Graph ownerSystem { get; private set; }
        public Component agent { get; private set; }
        public IBlackboard blackboard { get; private set; }

        public string name
        {
            get
            {
                var attribute = GetType().GetCustomAttribute<NameAttribute>();
                if (attribute != null)
                    return attribute.name;
                var typeName = GetType().Name;
                int tick = typeName.IndexOf('`');
                return tick < 0 ? typeName : typeName.Substring(0, tick);
            }
        }

        protected virtual string info => name;

        protected Task()
        {
            // Parameters the task leaves unset start as empty ones, as a freshly made asset holds them.
            foreach (var field in GetParameterFields(GetType()))
                if (field.GetValue(this) == null)
                    field.SetValue(this, Activator.CreateInstance(field.FieldType));
        }

        private static FieldInfo[] GetParameterFields(Type type)
        {
            if (ParameterFields.TryGetValue(type, out var fields))
                return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Task); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (typeof(BBParameter).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
                        list.Add(f);
            return ParameterFields[type] = list.ToArray();
        }

        // Binds the task to its graph's agent and blackboard and runs OnInit the first time. False when
        // the task can't run (OnInit returned an error, or the agent lacks the task's agent type).
        internal bool Set(Graph graph)
        {
            ownerSystem = graph;
            if (!ReferenceEquals(agent, graph.agent))
            {
                agent = graph.agent;
                _agentFound = BindAgent(agent);
                if (!_agentFound)
                    Debug.LogError("Task '" + name + "': agent '" + (agent != null ? agent.name : "null") + "' has no " + AgentTypeName);
            }

            if (!_agentFound)
                return false;

            if (!ReferenceEquals(blackboard, graph.blackboard))
            {
                blackboard = graph.blackboard;
                foreach (var field in GetParameterFields(GetType()))
                    if (field.GetValue(this) is BBParameter p)
                        p.bb = blackboard;
            }

            if (!_initialized)
            {
                _initialized = true;
                _initError = OnInit();
                if (_initError != null)
                    Debug.LogError("Task '" + name + "' failed to initialize: " + _initError);
            }

            return _initError == null;
        }

        internal virtual bool BindAgent(Component owner) => true;
        internal virtual string AgentTypeName => "agent";

        protected virtual string OnInit() => null;
    }

    public abstract class ActionTask : Task
    {
        private Status _status = Status.Resting;
        private float _startTime;

        public bool isRunning => _status == Status.Running;
        public bool isPaused { get; private set; }
        public float elapsedTime => isRunning ? Time.time - _startTime : 0f;

        // One tick: starts the action when it is not running (OnExecute), then updates it while it
        // runs (OnUpdate). Returns Running until EndAction is called.
        public Status ExecuteAction(Graph graph)
        {
            if (!Set(graph))
                return Status.Failure;
            isPaused = false;
            if (!isRunning)
            {
                _status = Status.Running;
                _startTime = Time.time;
                OnExecute();
            }

            if (isRunning)
                OnUpdate();
            return _status;
        }

        public void EndAction() => EndAction(true);

        // Ignored when the action is not running.
        public void EndAction(bool success)
        {
            if (!isRunning)
                return;
            _status = success ? Status.Success : Status.Failure;
            isPaused = false;
            OnStop();
        }

        // Stops a running action without a result, e.g. when its graph stops or its node is reset.
        public void Interrupt()
        {
            if (!isRunning)
                return;
            _status = Status.Resting;
            isPaused = false;
            OnStop();
        }

        public void Pause()
        {
            if (!isRunning || isPaused)
                return;
            isPaused = true;
            OnPause();
        }

        protected virtual void OnExecute() { }
        protected virtual void OnUpdate() { }
        protected virtual void OnStop() { }
        protected virtual void OnPause() { }
    }

    public abstract class ActionTask<T> : ActionTask where T : class
    {
        public new T agent { get; private set; }

        internal override bool BindAgent(Component owner) => (agent = TaskAgent.Find<T>(owner)) != null;
        internal override string AgentTypeName => typeof(T).Name;
    }

    public abstract class ConditionTask : Task
    {
        private int _yield = -1;

        // True while the graph that checks this condition runs.
        public bool isActive => ownerSystem != null && ownerSystem.isRunning;

        public bool CheckCondition(Graph graph)
        {
            if (!Set(graph))
                return false;
            if (_yield >= 0)
            {
                bool result = _yield == 1;
                _yield = -1;
                return result;
            }

            return OnCheck();
        }

        // The next check returns this value instead of calling OnCheck.
        protected void YieldReturn(bool value)
        {
            if (isActive)
                _yield = value ? 1 : 0;
        }

        protected virtual bool OnCheck() => true;
    }

    public abstract class ConditionTask<T> : ConditionTask where T : class
    {
        public new T agent { get; private set; }

        internal override bool BindAgent(Component owner) => (agent = TaskAgent.Find<T>(owner)) != null;
        internal override string AgentTypeName => typeof(T).Name;
    }

    internal static class TaskAgent
    {
        public static T Find<T>(Component owner) where T : class
        {
            if (owner == null)
                return null;
            return owner as T ?? owner.GetComponent(typeof(T)) as T;
        }
    }
}
