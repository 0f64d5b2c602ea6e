// Stand-in for NodeCanvas's GraphOwner and GraphOwner<T> (plug-in stand-in): the component that
// runs an instance of its graph with itself as agent, ticked by the frame loop or by Tick().
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class GraphOwner : MonoBehaviour
    {
        public enum UpdateMode { NormalUpdate, LateUpdate, FixedUpdate, Manual }

        public UpdateMode updateMode = UpdateMode.NormalUpdate;

        [SerializeField]
        private Graph _graph;
        [SerializeField]
        private Blackboard _blackboard;

        public Graph graph
        {
            get => _graph;
            set => _graph = value;
        }

        public IBlackboard blackboard
        {
            get => _blackboard != null ? _blackboard : null;
            set
            {
                _blackboard = value as Blackboard;
                if (ownsGraph)
                    _graph.blackboard = blackboard;
            }
        }

        public bool isRunning => ownsGraph && _graph.isRunning;
        public bool isPaused => ownsGraph && _graph.isPaused;

        protected bool ownsGraph => _graph != null && ReferenceEquals(_graph.agent, this);

        // Starts this owner's own instance of the graph, or resumes it when paused.
        public virtual void StartBehaviour()
        {
            if (_graph == null)
                return;
            if (!ownsGraph)
            {
                _graph = _graph.MakeInstance();
                OnGraphInstanced();
            }

            _graph.StartGraph(this, blackboard);
        }

        protected virtual void OnGraphInstanced() { }

        public void PauseBehaviour()
        {
            if (ownsGraph)
                _graph.Pause();
        }

        public void StopBehaviour()
        {
            if (ownsGraph)
                _graph.Stop();
        }

        // Updates the graph once, also while it is paused.
        public Status Tick() => ownsGraph ? _graph.UpdateGraph() : Status.Resting;

        private void UpdateIn(UpdateMode mode)
        {
            if (updateMode == mode && isRunning && !isPaused)
                _graph.UpdateGraph();
        }

        protected void Update() => UpdateIn(UpdateMode.NormalUpdate);
        protected void LateUpdate() => UpdateIn(UpdateMode.LateUpdate);
        protected void FixedUpdate() => UpdateIn(UpdateMode.FixedUpdate);
        protected void OnDestroy() => StopBehaviour();
    }

    public abstract class GraphOwner<T> : GraphOwner where T : Graph
    {
        public T behaviour
        {
            get => (T)graph;
            set => graph = value;
        }
    }
}
