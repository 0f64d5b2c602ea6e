/*
 * Plane controller bound to the rusher model; it adds no behaviour.
 */
namespace Evdarel.RusherAI
{
    public class RusherAIController : PlaneAIController<RusherAIModel>
    {

    }
}
