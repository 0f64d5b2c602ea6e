/*
 * Empty controller that binds BoidSpitModel to the generic BaseController.
 */
namespace Evdarel.Boid.Behaviors
{
    public class BoidSpitController : BaseController<BoidSpitModel>
    {
    }
}
