/*
 * Moves toward the SmoothMove target, stopping inside its radius and slowing in its zone, blended
 * by Weight.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Actions.Movement
{
    public class Arrive : SmoothMove
    {
        public Arrive() { }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var baseDecision = BuildDecision();

            return decision.BlendDecision(baseDecision, Weight);

        }
    }
}
