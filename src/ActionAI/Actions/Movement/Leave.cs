/*
 * Steers the actor away from the target, blended into the incoming decision by weight.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Actions.Movement
{
    public class Leave : SmoothMove
    {
        public Leave() { }
        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var response = BuildDecision();
            response.MoveDirection = (Actor.position - Target).normalized;
            // Inverts the built speed: 0.25 becomes 0.75.
            response.Speed = 1f - response.Speed;

            return decision.BlendDecision(response, Weight);
        }
    }
}
