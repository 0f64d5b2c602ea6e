/*
 * Fires the machine gun as a timed salvo. Each InstantiateShot starts a coroutine that fires
 * shotsPerSalve shots, each with random yaw spread and a rumble pulse, and pauses whenever the
 * game is outside the LEVEL state.
 */
using System.Collections;
using CydaNix.Util;
using UnityEngine;

namespace Evdarel
{
    public class MachineGunView : WeaponView<MachineGunModel, MachineGunController>
    {
        public MachineGunView() : base()
        {
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            // Each call starts its own coroutine, so salvos started close together run in
            // parallel.
            StartCoroutine(ShootSalve(rot, damageAmplifier));
        }

        public IEnumerator ShootSalve(Quaternion rot, float damageAmplifier = 1f)
        {

            for (int i = 0; i < Model.shotsPerSalve; i++)
            {
                while (GameView.Instance.CurrentState != GameModel.State.LEVEL)
                {
                    yield return null;
                }

                // Only yaw is randomized, and pitch and roll are kept. For example, with
                // angleOffset 4 and a current yaw of 90, the yaw first drops to 86, then gains
                // between 0 and 8, landing between 86 and 94 degrees.
                Vector3 startRotation = transform.rotation.eulerAngles;
                // offset start of angle
                startRotation.y -= Model.angleOffset;
                //add random shot range of angle offset
                startRotation.y += RealRandom.Next(0f, (Model.angleOffset * 2));

                if (owner is PlayerView)
                {
                    PlayerView p = owner as PlayerView;
                    // The rumble lasts one interval, so consecutive shots give an unbroken
                    // vibration.
                    p.Vibrate(0.2f, 0.2f, Model.interval, RumbleTypeEnum.WEAPON);
                }

                if (owner is PlayerCoopView)
                {
                    PlayerCoopView p = owner as PlayerCoopView;
                    CoopPlayer coopPlayer = getCoopPlayerOnWeapon();

                    if (coopPlayer != null)
                    {
                        p.Vibrate(0.2f, 0.2f, Model.interval, RumbleTypeEnum.WEAPON, coopPlayer.Controller);
                    }
                    else
                    {
                        p.Vibrate(0.2f, 0.2f, Model.interval, RumbleTypeEnum.WEAPON);
                    }
                }

                base.InstantiateShot(Quaternion.Euler(startRotation), damageAmplifier);
                yield return new WaitForSeconds(Model.interval);
            }
        }
    }
}
