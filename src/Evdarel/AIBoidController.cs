/*
 * Empty controller that binds AIBoidModel to the shared base controller.
 */
namespace Evdarel
{
    public class AIBoidController : BaseController<AIBoidModel>
    {
    }
}
