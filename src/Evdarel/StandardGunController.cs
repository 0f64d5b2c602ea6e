/*
 * Plain controller for the standard gun; it adds no behaviour of its own.
 */
namespace Evdarel
{
    public class StandardGunController : WeaponController<StandardGunModel>
    {
    }
}
