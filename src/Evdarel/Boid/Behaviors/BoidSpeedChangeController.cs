/*
 * Controller for the speed change behaviour; it adds nothing to BaseController.
 */
namespace Evdarel.Boid.Behaviors {
    public class BoidSpeedChangeController : BaseController<BoidSpeedChangeModel> { }
}
