/*
 * Turns a shot toward a target on each call, lerping its rotation by turnSpeed times frame delta,
 * with world up as the up axis.
 */
using UnityEngine;

namespace Evdarel
{
    public class LockShotController : ShotController<LockShotModel>
    {
        public void SeekTarget(Transform shot, Transform target)
        {
            var toRotation = Quaternion.LookRotation(target.position - shot.position, Vector3.up);
            shot.rotation = Quaternion.Lerp(shot.rotation, toRotation, Model.turnSpeed * Time.deltaTime);
        }
    }
}
