// Stand-in for NodeCanvas's Graph (plug-in stand-in). The editor's asset is a graph whose content is
// built in code; each owner runs its own instance, so no two agents share task state.
using UnityEngine;

namespace NodeCanvas.Framework
{
    public abstract class Graph : ScriptableObject
    {
        public Component agent { get; private set; }
        public IBlackboard blackboard { get; set; }
        public bool isRunning { get; private set; }
        public bool isPaused { get; private set; }

        // A new graph of this kind with the content built afresh.
        public Graph MakeInstance()
        {
            var instance = (Graph)CreateInstance(GetType());
            instance.name = name;
            instance.CopyContent(this);
            return instance;
        }

        protected abstract void CopyContent(Graph source);

        // Starts the graph, or resumes it when paused.
        public void StartGraph(Component agent, IBlackboard blackboard)
        {
            this.blackboard = blackboard;
            if (isRunning)
            {
                isPaused = false;
                return;
            }

            this.agent = agent;
            isRunning = true;
            isPaused = false;
            OnGraphStarted();
        }

        public void Stop()
        {
            if (!isRunning)
                return;
            isRunning = false;
            isPaused = false;
            OnGraphStoped();
        }

        public void Pause()
        {
            if (!isRunning || isPaused)
                return;
            isPaused = true;
            OnGraphPaused();
        }

        // One update; returns the graph's status (Resting when it doesn't run).
        public Status UpdateGraph() => isRunning ? OnGraphUpdate() : Status.Resting;

        protected virtual void OnGraphStarted() { }
        protected abstract Status OnGraphUpdate();
        protected virtual void OnGraphStoped() { }
        protected virtual void OnGraphPaused() { }
    }
}
