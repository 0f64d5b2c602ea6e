// Stand-in for NodeCanvas's FSM, its action states and FSMOwner (plug-in stand-in). The states are
// built by code (build, returning the start state) where the editor's asset would hold them.
using System;
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace NodeCanvas.StateMachines
{
    public class FSM : Graph
    {
        public Func<FSMState> build;

        public FSMState startState { get; private set; }
        public FSMState currentState { get; private set; }

        protected override void CopyContent(Graph source)
        {
            build = ((FSM)source).build;
            startState = build?.Invoke();
        }

        protected override void OnGraphStarted() => EnterState(startState);

        // Takes the first transition whose condition holds (a transition without one waits for all
        // the state's actions to finish); otherwise runs the state's actions.
        protected override Status OnGraphUpdate()
        {
            if (currentState == null)
                return Status.Failure;
            foreach (var (condition, target) in currentState.transitions)
            {
                if (condition == null ? currentState.finished : condition.CheckCondition(this))
                {
                    EnterState(target);
                    return Status.Running;
                }
            }

            currentState.Update(this);
            return Status.Running;
        }

        public void EnterState(FSMState state)
        {
            currentState?.Exit();
            currentState = state;
            currentState?.Enter();
        }

        protected override void OnGraphStoped() => EnterState(null);
        protected override void OnGraphPaused() => currentState?.Pause();
    }

    public class FSMState
    {
        public readonly string name;
        public readonly List<ActionTask> actions;
        public readonly List<(ConditionTask condition, FSMState target)> transitions = new List<(ConditionTask, FSMState)>();
        private readonly List<ActionTask> _done = new List<ActionTask>();

        public FSMState(string name, params ActionTask[] actions)
        {
            this.name = name;
            this.actions = new List<ActionTask>(actions);
        }

        public bool finished => _done.Count == actions.Count;

        public FSMState AddTransition(ConditionTask condition, FSMState target)
        {
            transitions.Add((condition, target));
            return this;
        }

        internal void Enter() => _done.Clear();

        // Runs each action of the state until it has finished once.
        internal void Update(Graph graph)
        {
            foreach (var action in actions)
                if (!_done.Contains(action) && action.ExecuteAction(graph) != Status.Running)
                    _done.Add(action);
        }

        internal void Exit()
        {
            foreach (var action in actions)
                action.Interrupt();
        }

        internal void Pause()
        {
            foreach (var action in actions)
                action.Pause();
        }
    }

    public class FSMOwner : GraphOwner<FSM>
    {
    }
}
