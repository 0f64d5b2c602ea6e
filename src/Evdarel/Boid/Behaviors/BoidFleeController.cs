/*
 * Empty controller that ties a BoidFleeModel subtype to BaseController.
 */
namespace Evdarel.Boid.Behaviors
{
    public class BoidFleeController<M> : BaseController<M> where M : BoidFleeModel
    {
    }
}
