// Stand-in for NodeCanvas's BehaviourTree and BehaviourTreeOwner (plug-in stand-in). The tree's
// nodes are built by code (build) where the editor's asset would hold them.
using System;
using NodeCanvas.Framework;

namespace NodeCanvas.BehaviourTrees
{
    public class BehaviourTree : Graph
    {
        public Func<BTNode> build;
        // When false the tree stops after its root finishes once.
        public bool repeat = true;

        public BTNode primeNode { get; private set; }

        protected override void CopyContent(Graph source)
        {
            var tree = (BehaviourTree)source;
            build = tree.build;
            repeat = tree.repeat;
            primeNode = build?.Invoke();
        }

        protected override Status OnGraphUpdate()
        {
            if (primeNode == null)
                return Status.Failure;
            var s = primeNode.Execute(this);
            if (s == Status.Running)
                return s;
            primeNode.Reset();
            if (!repeat)
                Stop();
            return s;
        }

        protected override void OnGraphStoped() => primeNode?.Reset();
        protected override void OnGraphPaused() => primeNode?.Pause();
    }

    public class BehaviourTreeOwner : GraphOwner<BehaviourTree>
    {
        [UnityEngine.SerializeField]
        private bool _repeat = true;

        public bool repeat
        {
            get => _repeat;
            set
            {
                _repeat = value;
                if (ownsGraph)
                    behaviour.repeat = value;
            }
        }

        protected override void OnGraphInstanced() => behaviour.repeat = _repeat;
    }
}
