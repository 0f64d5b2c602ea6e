using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIActions
{
    public abstract class AIAction<TValue> : IAIAction where TValue : struct
    {
        protected AIAction()
        {
        }

        public float Weight { get; set; }

        /// <summary>
        /// Can this action be influenced by other actions? Actions that are not blendable are usually used as override.
        /// </summary>
        public bool Blendable { get; protected set; }

        protected Transform Actor { get; private set; }

        public abstract AIActionType ActionType { get; }


        /// <summary>
        /// Blackboard of the Action Planner. Normally used for the desired range variable.
        /// </summary>
        protected IBlackboard Blackboard { get; private set; }

        /// <summary>
        /// A null decision becomes the default TValue, so the first action in a chain starts from a
        /// zeroed decision.
        /// </summary>
        public object Run(object decision)
        {
            if (decision == null)
                decision = default(TValue);

            return Execute((TValue) decision);
        }

        // Action Planner calls this method for each action
        public virtual void Setup(float baseWeight, Transform actor, IBlackboard blackboard, bool blendable = true)
        {
            Weight = baseWeight;
            Actor = actor;
            Blackboard = blackboard;
            Blendable = blendable;
        }

        /// <summary>
        /// Executes the action and blends the result with the outcome of other actions. 
        /// </summary>
        /// <returns>Decision which gets used by decision makers, actions are based of.</returns>
        public abstract TValue Execute(TValue decision);
    }

    /// <summary>
    /// Direction is only meaningful when Fire is true.
    /// </summary>
    public struct AIFireDecision
    {
        public bool Fire;
        public Vector3 Direction;

        public AIFireDecision(bool fire, Vector3 direction)
        {
            Fire = fire;
            Direction = direction;
        }
    }

    public abstract class AIFireAction : AIAction<AIFireDecision>
    {
        protected AIFireAction() {}
        
        public override AIActionType ActionType
        {
            get { return AIActionType.Fire; }
        }
    }
}
