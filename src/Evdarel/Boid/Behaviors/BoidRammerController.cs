/*
 * Empty controller that binds BoidRammerModel to the generic BaseController.
 */
namespace Evdarel.Boid.Behaviors
{
    public class BoidRammerController : BaseController<BoidRammerModel>
    {
    }
}
