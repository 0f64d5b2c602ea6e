/*
 * Raises a freshly spawned object up into place. Awake moves it sideways from its spawn point and
 * aims it at a destination half a level interval above. It then pauses the object's Pausable, with
 * this component excluded. Each physics step advances an eased interpolation over FlyInDuration
 * and faces a point just ahead on the path. It resumes the Pausable near the end, then snaps to
 * the destination and disables itself.
 */
using UnityEngine;
using CydaNix.Util;
using Utils.Behaviours;

namespace Evdarel
{
    public class BelowSpawnAnimation : ProceduralAnimation
    {
        private AIRaycastPathfindingView _raycastPathfinding;

        public float FlyInDuration = 5;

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

            // The offset is horizontal only: a random 100 to 200 on both x and z, with the height
            // unchanged.
            initalPos += new Vector3 (RealRandom.Next(minOffset, offset), 0, RealRandom.Next(minOffset, offset));
            // Spawner.SpawnFromBelow places the object half a level interval below the requested
            // point, so adding it back makes that point the destination.
            targetPos = transform.position + new Vector3(0,PlayerSettings.Level_Y_Interval/2,0);
            transform.position = initalPos;
            _raycastPathfinding = GetComponent<AIRaycastPathfindingView>();
            paus = GetComponent<Pausable>();
            paus.ExcludeMonoBehaviours.Add(this);
            paus.Pause();
            Vector3 direction = targetPos - initalPos;
            initalRot = Quaternion.LookRotation(direction);
            tempFlyOffRot = initalRot.eulerAngles;
            tempFlyOffRot.x = 0;
            tempFlyOffRot.z = 0;
            targetRot = Quaternion.Euler(tempFlyOffRot);
            transform.rotation = initalRot;

        }

        public override void FixedUpdate()
        {
            // The early return in base.FixedUpdate only leaves that method; the GameView pause
            // check below is what stops progress here.
            base.FixedUpdate();
            if(GameView.Instance.Paused) {
                return;
            }
            timer += Time.deltaTime;
            // With the default 5 s duration, l passes 0.9 after 4.5 s, which is when the Pausable
            // is first resumed.
            l = Mathf.InverseLerp(0,FlyInDuration, timer);
            e = Utils.Ease.GetEase(Utils.Ease.EaseFunctions.ExponentialEaseInOut, l, 0f, 1f );
            newPos = Vector3.Lerp(initalPos, targetPos, e);
            if(l > 0.9) {
                paus.Resume();
            }
            futurePos	 = Vector3.Lerp(initalPos, targetPos, (e + 0.02f));
            transform.position = newPos;
            transform.LookAt(futurePos);
            if(timer >= FlyInDuration) {
                // Places the object exactly on the destination before handing back control.
                transform.position = targetPos;
                if(_raycastPathfinding != null) {
                    _raycastPathfinding.SetManualRotation(transform.rotation);
                }
                paus.Resume();
                // Disabling stops FixedUpdate, so the flight runs once, and the repeated Resume
                // calls from the 90% check end with it.
                enabled = false;
            }
        }

    }

}
