using Evdarel.DalraDor;
using UnityEngine;

namespace Evdarel.SniperAI
{
    public class SniperAIController : PlaneAIController<SniperAIModel>
    {
        /// <summary>
        /// Aims at where the target will be when the shot arrives, using its current velocity and
        /// the shot speed (moved per physics step, so divided by the step for a speed per second).
        /// </summary>
        public bool InterceptTargetDirection(IWeaponView weapon, out Vector3 shootDir)
        {
            Vector3 targetPos = Model.ActionTarget.myTransform.position;
            Vector3 targetVelocity = Model.ActionTarget.myRigidbody.velocity;
            float shotSpeed = weapon.ShotInfo().Speed() / Time.fixedDeltaTime;

            return RMath.PredictIntercept(weapon.Transform.position, shotSpeed, targetPos, targetVelocity, out shootDir);
        }
    }
}
