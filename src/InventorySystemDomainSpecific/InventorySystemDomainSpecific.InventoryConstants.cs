/*
 * The WEAPON_CRAFTED string key is held here as a compile-time constant.
 */
namespace InventorySystemDomainSpecific
{
    public static class InventoryConstants
    {
        public const string WeaponCrafted = "WEAPON_CRAFTED";
    }
}
