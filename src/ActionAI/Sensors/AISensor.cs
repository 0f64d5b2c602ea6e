/*
 * Base class for AI sensors. It caches the blackboard, the actor and the agent found on this
 * object or its parents.
 */
namespace ActionAI.Sensors {
    using ActionAI.Core.AIAgents;
    using Actors.ActionAI;
    using Evdarel;
    using JetBrains.Annotations;
    using NodeCanvas.Framework;

    public abstract class AISensor : MonoListener, IAISensor {
        protected Blackboard Memory { get; private set; }
        protected AISkyActor Actor { get; private set; }
        protected AIAgent Agent { get; private set; }

        [UsedImplicitly]
        protected virtual void Awake() {
            Memory = GetComponentInParent<Blackboard>();
            Actor = GetComponentInParent<AISkyActor>();
            Agent = GetComponentInParent<AIAgent>();
        }

        /// <summary>
        /// Default no-op hooks; sensors that poll override UpdateSensor and report Updateable as
        /// true.
        /// </summary>
        public virtual void Init() {}
        public virtual void UpdateSensor() {}

        public abstract bool Updateable { get; }
    }
}
