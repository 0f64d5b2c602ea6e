/*
 * Bundles an action with the evaluator it should go to and an optional action type; with the
 * default None type, only that evaluator receives it.
 */
using ActionAI.Core.AIEvaluators;

namespace ActionAI.Core.AIActions
{
    public struct ActionToAssign
    {
        public readonly IAIAction Action;
        public readonly AIActionType Type;
        public readonly IAIActionEvaluator Evaluator;

        public ActionToAssign(IAIAction action, IAIActionEvaluator evaluator, AIActionType type = AIActionType.None)
        {
            Action = action;
            Evaluator = evaluator;
            Type = type;
        }
    }
}
