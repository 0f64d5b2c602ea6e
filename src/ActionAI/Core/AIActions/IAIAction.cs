/*
 * Contract for a weighted AI action: Setup takes a base weight, the actor's transform, a
 * NodeCanvas blackboard and a blendable flag that defaults to true, and Run maps an untyped
 * decision object to an untyped result.
 */
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIActions
{
    public interface IAIAction
    {
        AIActionType ActionType { get; }
        float Weight { get; set; }
        bool Blendable { get; }
        object Run(object decision);
        void Setup(float baseWeight, Transform actor, IBlackboard blackboard, bool blendable = true);
    }
}
