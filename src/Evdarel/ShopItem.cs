using Evdarel.Items;

namespace Evdarel
{
    public class ShopItem : GridItem
    {        
        /// <summary>
        /// Adds no behaviour beyond GridItem; it exists as a separate component type.
        /// </summary>
        public override void InitWithType(ItemModel.ItemType type)
        {
            base.InitWithType(type);
        }
    }
}
