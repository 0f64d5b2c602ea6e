
/*
 * Binds the generic item controller to the blueprint model type, adding no behaviour of its own.
 */
namespace Evdarel.Items {

    public class BlueprintItemController : ItemController<BlueprintItemModel> {
        
    }
}
