namespace Evdarel.Items
{
    using UnityEngine;
    using Gameplay;

    /// <summary>
    /// Has no members, so all behavior comes from ItemView.
    /// </summary>
    public class BlueprintItemView : ItemView<BlueprintItemModel, BlueprintItemController>
    {
		
    }
}
