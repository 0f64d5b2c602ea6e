/*
 * Gates firing on the model's NextShotAvailable time and trigger state. Automatic weapons fire on
 * every pressed call, while single-shot weapons fire only on the press edge; either way a shot
 * needs the cooldown to have passed.
 */
using UnityEngine;

namespace Evdarel
{
    public class WeaponController<M> : BaseController<M> where M : WeaponModel
    {
        public bool HasNoCooldown(float currentTime)
        {
            if (currentTime >= Model.NextShotAvailable)
            {
                // A successful check also books the next slot: firing at 5.0 with a cooldown of
                // 0.5 sets it to 5.5.
                Model.NextShotAvailable = currentTime + Model.shotCooldown;
                return true;
            }
            return false;
        }

        public bool ShootTrigger(bool isPressed, float currentTime)
        {
            var shoot = false;
            if ((Model.isSingleShot && isPressed && !Model.isTriggerDown) || (!Model.isSingleShot && isPressed))
            {
                if (HasNoCooldown(currentTime))
                {
                    shoot = true;
                }
            }

            // The trigger state is stored after the check so that the next call can tell a fresh
            // press from a held one.
            Model.isTriggerDown = isPressed;
            return shoot;
        }

        public void SetSlot(WeaponModel.WeaponSlot slot)
        {
            Model.weaponSlot = slot;
        }

        public void AddLock(float currentTime, float lockTime)
        {
            var lockUntil = currentTime + lockTime;
            // Max keeps an existing longer lock from being shortened.
            Model.NextShotAvailable = Mathf.Max(Model.NextShotAvailable, lockUntil);
        }

        public void SetLock(bool locked)
        {
            // Unlocking sets availability to the current time, which clears any cooldown in
            // progress.
            Model.NextShotAvailable = locked ? float.PositiveInfinity : Time.time;
        }
    }
}
