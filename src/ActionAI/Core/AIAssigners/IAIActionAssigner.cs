/*
 * Takes one ActionToAssign per AssignAction call.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Core.AIAssigners
{
    public interface IAIActionAssigner
    {
        void AssignAction(ActionToAssign action);
    }
}
