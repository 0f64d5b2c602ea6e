/*
 * Binds the generic weapon controller to the laser gun's model type.
 */
namespace Evdarel
{
    public class LaserGunController : WeaponController<LaserGunModel>
    {
        public LaserGunController() : base()
        {
        }
    }
}
