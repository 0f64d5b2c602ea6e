/*
 * Negates the BasicMove direction so the actor moves straight away from Target at full speed,
 * blended by Weight.
 */
using ActionAI.Core.AIActions;

namespace ActionAI.Actions.Movement
{
    public class Flee : BasicMove
    {
        public Flee()
        { }

        public override AIMoveDecision Execute(AIMoveDecision decision)
        {
            var response = BuildDecision();
            response.MoveDirection = -response.MoveDirection;

            return decision.BlendDecision(response, Weight);
        }
    }

}
