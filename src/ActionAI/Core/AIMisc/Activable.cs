using Evdarel;
using NodeCanvas.BehaviourTrees;
using UnityEngine;
using Evdarel.Achievements;
using Evdarel.Achievements.Framework;

namespace ActionAI.Core.AIMisc
{
    /// <summary>
    /// Hooks bracketing the decide, evaluate and act loop of an AI.
    /// </summary>
    public interface IActivable
    {
        /// <summary>
        /// Will be called before Decide and Evalate loop start
        /// </summary>
        void Activate();

        /// <summary>
        /// Will be called after the loop Decide-Evaluate-Act ends
        /// </summary>
        void Deactivate();
    }

    /// <summary>
    /// Scripted decision logic bound to one actor and its decision maker.
    /// </summary>
    public interface IScriptDecision
    {
        /// <summary>
        /// Must be called before Run so the script knows its actor.
        /// </summary>
        void Init(ISkyActorView actor, ActionAI.Core.AIDecisionMakers.ScriptDecisionMaker decisionMaker);

        void Run(float deltaTime);
    }
}
