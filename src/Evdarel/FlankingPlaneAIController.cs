/*
 * Plane controller bound to FlankingPlaneAIModel, with no behaviour of its own.
 */
namespace Evdarel
{
    public class FlankingPlaneAIController : PlaneAIController<FlankingPlaneAIModel>
    {
    }
}
