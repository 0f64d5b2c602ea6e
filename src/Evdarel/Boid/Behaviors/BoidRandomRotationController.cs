/*
 * Controller for random rotation; it adds nothing to BaseController.
 */
namespace Evdarel.Boid.Behaviors {
    using UnityEngine;

    public class BoidRandomRotationController : BaseController<BoidRandomRotationModel> {
    }
}
