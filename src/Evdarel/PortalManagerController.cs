/*
 * Controller for PortalManagerModel; adds nothing to BaseController.
 */
namespace Evdarel
{
    public class PortalManagerController : BaseController<PortalManagerModel>
    {
    }
}
