
/*
 * Ties the generic item controller to the airship engine model without adding members.
 */
namespace Evdarel.Items {

    public class EngineItemController : ItemController<EngineItemModel> {
        
    }
}
