/*
 * The sniper attack handles each weapon that has an intercept solution. It turns the weapon toward
 * the predicted point, limited to a cone around the plane's forward, and calls
 * ShootTrigger(false). It calls ShootTrigger(true) only when a raycast toward the target hits the
 * target first.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel.SniperAI
{
    public class SniperAIView : GenericPlaneAIViewInverseProxy<SniperAIModel, SniperAIController>
    {
        public override void AttackTarget()
        {
            // && binds tighter than ||, so pausing blocks the attack whatever the harpoon override
            // says.
            if (IsHooked && !Model.OverrideHarpoonAttackBlocker || GameView.Instance.Paused)
                return;

            if (!Model.IsReallyActive)
                return;

            if (ReferenceEquals(Model.ActionTarget, null))
            {
                CurrentPersona.FailedOrder();
                return;
            }

            foreach (var wpn in Weapons)
            {
                if (Controller.InterceptTargetDirection(wpn, out Vector3 aimDir))
                {
                    // The cone centres on the plane's forward, not each weapon's rest direction; a
                    // spectrum of 90 gives 45 degrees each way.
                    Quaternion newrot = Quaternion.LookRotation(Vector3.RotateTowards(transform.forward, aimDir, 0.0174532924f * Model.weaponRotationSpectrum / 2, 1f), Vector3.up);
                    Debug.DrawRay(wpn.Transform.position, newrot * Vector3.forward * 100, Color.blue, 1);
                    wpn.Rotate(newrot);
                    wpn.ShootTrigger(false, 1f);
                    RaycastHit footShotcheck;
                    // The ray starts at the weapon but uses the direction from the plane's centre
                    // to the target; any collider met first prevents the second trigger call.
                    if (Physics.Raycast(wpn.Transform.position, (Model.ActionTarget.myTransform.position - transform.position).normalized, out footShotcheck))
                    {
                        if (footShotcheck.transform == Model.ActionTarget.myTransform)
                        {
                            wpn.ShootTrigger(true, 1f);
                        }
                    }

                }
            }

        }


    }
}
