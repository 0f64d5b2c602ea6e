// Stand-in for NodeCanvas's behaviour tree nodes (plug-in stand-in): Sequencer, Selector, ActionNode,
// ConditionNode and SubTree, kept to what a tree built in code needs.
using System.Collections.Generic;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    public abstract class BTNode
    {
        public Status status { get; private set; } = Status.Resting;

        public Status Execute(Graph graph) => status = OnExecute(graph);
        protected abstract Status OnExecute(Graph graph);

        // Back to resting; running actions below are interrupted.
        public virtual void Reset() => status = Status.Resting;
        public virtual void Pause() { }
    }

    // Runs its children in order, resuming at a running child on the next tick.
    public abstract class BTComposite : BTNode
    {
        public readonly List<BTNode> children;
        private int _current;

        protected BTComposite(BTNode[] children) => this.children = new List<BTNode>(children);

        // The child status that ends the run with that same status.
        protected abstract Status stopOn { get; }

        protected override Status OnExecute(Graph graph)
        {
            for (; _current < children.Count; _current++)
            {
                var s = children[_current].Execute(graph);
                if (s == Status.Running)
                    return s;
                if ((s == Status.Success) == (stopOn == Status.Success))
                {
                    Reset();
                    return stopOn;
                }
            }

            Reset();
            return stopOn == Status.Success ? Status.Failure : Status.Success;
        }

        public override void Reset()
        {
            base.Reset();
            _current = 0;
            foreach (var child in children)
                child.Reset();
        }

        public override void Pause()
        {
            foreach (var child in children)
                child.Pause();
        }
    }

    // Succeeds when all children succeed; fails at the first that doesn't.
    public class Sequencer : BTComposite
    {
        public Sequencer(params BTNode[] children) : base(children) { }
        protected override Status stopOn => Status.Failure;
    }

    // Succeeds at the first child that succeeds; fails when none does.
    public class Selector : BTComposite
    {
        public Selector(params BTNode[] children) : base(children) { }
        protected override Status stopOn => Status.Success;
    }

    public class ActionNode : BTNode, ITaskAssignable
    {
        public ActionTask action;

        public ActionNode(ActionTask action) => this.action = action;

        public Task task
        {
            get => action;
            set => action = (ActionTask)value;
        }

        protected override Status OnExecute(Graph graph) => action.ExecuteAction(graph);

        public override void Reset()
        {
            base.Reset();
            action.Interrupt();
        }

        public override void Pause() => action.Pause();
    }

    public class ConditionNode : BTNode, ITaskAssignable
    {
        public ConditionTask condition;

        public ConditionNode(ConditionTask condition) => this.condition = condition;

        public Task task
        {
            get => condition;
            set => condition = (ConditionTask)value;
        }

        protected override Status OnExecute(Graph graph) => condition.CheckCondition(graph) ? Status.Success : Status.Failure;
    }

    // Runs another tree (an asset, or one named by a blackboard variable) on the same agent and blackboard.
    public class SubTree : BTNode, IGraphAssignable
    {
        public BBParameter<BehaviourTree> subTree;
        private BehaviourTree _source;
        private BehaviourTree _instance;

        public SubTree(BBParameter<BehaviourTree> subTree) => this.subTree = subTree;

        public Graph nestedGraph
        {
            get => subTree.value;
            set => subTree.value = (BehaviourTree)value;
        }

        public Graph[] GetInstances() => _instance != null ? new Graph[] { _instance } : new Graph[0];

        protected override Status OnExecute(Graph graph)
        {
            subTree.bb = graph.blackboard;
            var source = subTree.value;
            if (source == null)
                return Status.Failure;
            if (!ReferenceEquals(source, _source))
            {
                Reset();
                _source = source;
                _instance = (BehaviourTree)source.MakeInstance();
            }

            _instance.StartGraph(graph.agent, graph.blackboard);
            if (_instance.primeNode == null)
                return Status.Failure;
            var s = _instance.primeNode.Execute(_instance);
            if (s != Status.Running)
                _instance.primeNode.Reset();
            return s;
        }

        public override void Reset()
        {
            base.Reset();
            if (_instance != null)
                _instance.Stop();
        }

        public override void Pause()
        {
            if (_instance != null)
                _instance.Pause();
        }
    }
}
