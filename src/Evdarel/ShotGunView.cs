/*
 * Fires a shotgun burst. It starts the cooldown and rumbles the owner's controller; in co-op it
 * targets the controller of the player on this weapon when one is found. It then spawns one shot
 * for each rotation in the controller's spread.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class ShotGunView : WeaponView<ShotGunModel, ShotGunController>
    {
        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            CooldownTime = ShotCooldown;
            TriggerShotEvent(Model.shotCooldown, true);
            if (owner is PlayerView)
            {
                var pView = owner as PlayerView;
                pView.Vibrate(0.35f, 0.35f, 0.3f, RumbleTypeEnum.WEAPON);
            }
            if (owner is PlayerCoopView)
            {
                var pView = owner as PlayerCoopView;
                CoopPlayer cPlayer = getCoopPlayerOnWeapon();

                // When no co-op player is found on the weapon, the rumble is sent without a target
                // controller.
                if (cPlayer != null)
                {
                    pView.Vibrate(0.35f, 0.35f, 0.30f, RumbleTypeEnum.WEAPON, cPlayer.Controller);
                }
                else
                {
                    pView.Vibrate(0.35f, 0.35f, 0.30f, RumbleTypeEnum.WEAPON);
                }
            }
            Quaternion[] rotations = Controller.ShotRotations(rot);
            foreach (var rotation in rotations)
            {
                // Each pellet goes through the base shot spawning with the same damage amplifier.
                base.InstantiateShot(rotation, damageAmplifier);
            }
        }
    }
}
