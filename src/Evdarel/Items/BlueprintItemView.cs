/*
 * Pairs the blueprint model and controller in the generic item view, with no added members.
 */
namespace Evdarel.Items
{
    using UnityEngine;

    public class BlueprintItemView : ItemView<BlueprintItemModel, BlueprintItemController>
    {
		
    }
}
