/*
 * Binds the generic weapon controller to the ram gun's model type.
 */
namespace Evdarel
{
    public class RamGunController : WeaponController<RamGunModel>
    {
        public RamGunController() : base()
        {
        }
    }
}
