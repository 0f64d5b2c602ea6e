/*
 * Controller for the obstacle raycaster behaviour; it adds nothing to BaseController.
 */
namespace Evdarel.Boid.Behaviors {
    public class BoidObstableRaycasterController : BaseController<BoidObstableRaycasterModel> { }
}
