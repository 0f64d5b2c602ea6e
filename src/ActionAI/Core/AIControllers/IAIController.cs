/*
 * AI controller advanced by UpdateAI with elapsed time, raising OnStateChanged with a Boolean
 * payload.
 */
using System;

namespace ActionAI.Core.AIControllers
{
    public interface IAIController
    {
        event EventHandler<EventArgs<Boolean>> OnStateChanged;

        void UpdateAI(float deltaTime);
    }
}
