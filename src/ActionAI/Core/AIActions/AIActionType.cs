/*
 * Kinds of AI action, shared by IAIAction.ActionType and IAIActionEvaluator.AIActionType.
 */
namespace ActionAI.Core.AIActions
{
    public enum AIActionType
    {
        None,
        Movement,
        Fire,
    }
}
