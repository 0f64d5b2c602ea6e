/*
 * Evaluator for one AIActionType: actions are added through AddAction, Evaluate returns an untyped
 * result, and Plan exposes an untyped plan.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Core.AIEvaluators
{
    public interface IAIActionEvaluator
    {
        AIActionType AIActionType { get; }

        object Plan { get; }

        void AddAction(IAIAction action);

        object Evaluate();
    }
}
