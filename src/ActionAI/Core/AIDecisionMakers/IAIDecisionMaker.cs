/*
 * Decision maker advanced by Decide with elapsed time, raising OnStateChanged with a Boolean
 * payload.
 */
using System;

namespace ActionAI.Core.AIDecisionMakers
{
    public interface IAIDecisionMaker
    {
        event EventHandler<EventArgs<Boolean>> OnStateChanged;

        void Decide(float deltaTime);
    }
}
