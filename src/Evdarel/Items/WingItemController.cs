
/*
 * Ties the generic item controller to the airship wing model without adding members.
 */
namespace Evdarel.Items {

    public class WingItemController : ItemController<WingItemModel> {
        
    }
}
