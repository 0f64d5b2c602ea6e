/*
 * Controller for the lock-on gun. It adds a random draw between the x and y values of
 * randomSelectorPosAmount.
 */
using CydaNix.Util;

namespace Evdarel
{
    public class LockGunController : WeaponController<LockGunModel>
    {
        public LockGunController() : base()
        {
        }

        internal float randomRange()
        {
            return RealRandom.Next(Model.randomSelectorPosAmount.x, Model.randomSelectorPosAmount.y);
        }
    }
}
