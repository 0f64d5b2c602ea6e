/*
 * Controller for the separation behaviour; it adds nothing to BaseController.
 */
namespace Evdarel.Boid.Behaviors
{
    using UnityEngine;

    public class BoidSeparateController : BaseController<BoidSeparateModel>
    {
    }
}
