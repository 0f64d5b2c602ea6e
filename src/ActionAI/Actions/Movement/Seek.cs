/*
 * Moves straight toward the BasicMove target at full speed, blended into the decision by Weight.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Actions.Movement
{
    public class Seek : BasicMove
    {
        public Seek()
        { }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var baseDecision = BuildDecision();

            return decision.BlendDecision(baseDecision, Weight);
        }
    }
}
