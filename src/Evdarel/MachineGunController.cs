/*
 * Binds the generic weapon controller to the machine gun's model type.
 */
namespace Evdarel
{
    public class MachineGunController : WeaponController<MachineGunModel>
    {
        public MachineGunController() : base()
        {
        }
    }
}
