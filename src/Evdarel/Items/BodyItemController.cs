
/*
 * Ties the generic item controller to the airship body model without adding members.
 */
namespace Evdarel.Items {

    public class BodyItemController : ItemController<BodyItemModel> {
        
    }
}
