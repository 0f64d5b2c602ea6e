/*
 * Flies a freshly spawned object down into place. Awake moves it sideways from its spawn point and
 * aims it along the line to a destination half a level interval lower. It then pauses the object's
 * Pausable, with this component added to the exclusion list first. Each physics step, FixedUpdate
 * advances an eased interpolation, faces a point slightly ahead on the path, resumes the Pausable
 * late in the flight and disables itself once the duration has passed.
 */
using UnityEngine;
using CydaNix.Util;
using Utils.Behaviours;

namespace Evdarel
{
    public class AboveSpawnAnimation : ProceduralAnimation
    {
        private AIRaycastPathfindingView _raycastPathfinding;

        public float FlyInDuration = 2.5f;

        private float timer;
        private float minOffset = 100;
        private float offset=200;
        private Vector3 tempFlyOffRot;
        private Vector3 newPos;
        private Vector3 futurePos;

        public override void Awake()
        {	
            base.Awake();
            initalPos = transform.position;

            // Shifts the start point horizontally only, by a random amount between 100 and 200 on
            // both x and z; the height stays at the spawn height.
            initalPos += new Vector3 (RealRandom.Next(minOffset, offset), 0, RealRandom.Next(minOffset, offset));
            // Spawner.SpawnFromAbove places the object half a level interval above the requested
            // point, so subtracting that half interval makes the requested point the destination.
            targetPos = transform.position - new Vector3(0,PlayerSettings.Level_Y_Interval/2,0);
            transform.position = initalPos;
            _raycastPathfinding = GetComponent<AIRaycastPathfindingView>();
            paus = GetComponent<Pausable>();
            paus.ExcludeMonoBehaviours.Add(this);
            paus.Pause();
            Vector3 direction = targetPos - initalPos;
            initalRot = Quaternion.LookRotation(direction);
            tempFlyOffRot = initalRot.eulerAngles;
            // Dropping pitch and roll leaves targetRot as a level heading with the same yaw as the
            // descent direction.
            tempFlyOffRot.x = 0;
            tempFlyOffRot.z = 0;
            targetRot = Quaternion.Euler(tempFlyOffRot);
            transform.rotation = initalRot;

        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if(GameView.Instance.Paused) {
                return;
            }
                
            timer += Time.deltaTime;
            // InverseLerp clamps to 0..1, so with the default 2.5 s duration, 1.25 s elapsed gives
            // l = 0.5. Inside FixedUpdate, Time.deltaTime returns the fixed step.
            l = Mathf.InverseLerp(0,FlyInDuration, timer);
            e = Utils.Ease.GetEase(Utils.Ease.EaseFunctions.ExponentialEaseInOut, l, 0f, 1f );
            newPos = Vector3.Lerp(initalPos, targetPos, e);
            // Control is handed back once 90% of the time has passed, which is after 2.25 s with
            // the default duration, before the flight ends.
            if(l > 0.9) {
                paus.Resume();
            }
            // Looking at a point 0.02 further along the eased path keeps the nose along the
            // direction of travel; Vector3.Lerp clamps t, so near the end this point is the
            // destination itself.
            futurePos	 = Vector3.Lerp(initalPos, targetPos, (e + 0.02f));
            transform.position = newPos;
            transform.LookAt(futurePos);
            if(timer >= FlyInDuration) {
                if(_raycastPathfinding != null) {
                    // Hands the final heading to the pathfinding view, when one is present, before
                    // the Pausable is resumed.
                    _raycastPathfinding.SetManualRotation(transform.rotation);
                }
                paus.Resume();
                enabled = false;
            }
        }

    }

}
