/*
 * Steers a boid away from obstacles reported by the raycaster component on the same object. Each
 * boid tick, nonzero left or right severity disables the swim behavior and turns the boid's
 * forward vector horizontally by a fixed angle. The side is chosen by the larger severity, then
 * held for a set time. Rotation speed is scaled by how close the nearest hit is. After the rays
 * stay clear long enough, swimming is restored and rotation speed is reset.
 */
using System;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [System.Serializable]
    public class BoidObstacleAvoidanceModel : BaseBehaviorModel
    {
        [Header("Obstacle avoiding")]
        public float avoidanceRotDegStep = 30;
        public float avoidanceRotMultiplier = 3;
        public float timeOut = 1;
        public float timeOneDirection = 0.5f;
    }

    [RequireComponent(typeof(BoidSwimView))]
    [RequireComponent(typeof(BoidObstableRaycasterView))]
    public class BoidObstacleAvoidanceView : BaseBehaviorView<BoidObstacleAvoidanceModel, BoidObstacleAvoidanceController>
    {
        BoidSwimView swimBehavior;

        float currTimeout;
        BoidObstableRaycasterView raycaster;
        float currTimeOneDirection;

        bool rightWasLast;
        [HideInInspector]
        public bool isAvoiding;

        public override void Awake()
        {
            base.Awake();

            // Starting at the full timeout means the first clear tick resets at once instead of
            // waiting.
            currTimeout = Model.timeOut;
        }

        protected override void Start()
        {
            base.Start();
            swimBehavior = GetComponent<BoidSwimView>();
            raycaster = GetComponent<BoidObstableRaycasterView>();
        }

        protected override void OnDeactivate()
        {
            resetSelf();
        }

        void resetSelf()
        {
            currTimeout = 0;
            swimBehavior.active = true;
            isAvoiding = false;
            boidCtrl.ResetRotationSpeed();
            return;
        }
        
        public override void OnUpdateBoid()
        {
            // The clear time builds up one tick interval per call and resets on any detection, so
            // swimming resumes only after timeOut seconds without a hit.
            if(raycaster.leftSeverity == 0 && raycaster.rightSeverity == 0) //all clear ahead
            {
                if(currTimeout >= Model.timeOut)
                {
                    resetSelf();
                } else
                {
                    currTimeout += boidCtrl.Model.TickInterval;
                }
                return;
            }
            
            currTimeout = 0;
            swimBehavior.active = false;
            isAvoiding = true;
            
            if(boidCtrl.Model.Direction == Vector3.zero)
            {
                boidCtrl.Model.Direction = Vector3.one;
            }

            // While the lock timer is positive, the previous side is kept whatever the severities
            // say, which stops the boid flipping between sides each tick.
            if((raycaster.leftSeverity >= raycaster.rightSeverity && currTimeOneDirection <= 0) //left stuff near
               || (currTimeOneDirection > 0 && !rightWasLast))                                    //rotation have to be locked
            {
                boidCtrl.Model.Direction = Quaternion.AngleAxis(Model.avoidanceRotDegStep, Vector3.up) * boidCtrl.forward;
                rightWasLast = false;
            } else if((raycaster.leftSeverity < raycaster.rightSeverity && currTimeOneDirection <= 0) //right stuff near
               || (currTimeOneDirection > 0 && rightWasLast))                                         //rotation have to be locked
            {
                // Rotating by 360 minus the step equals rotating by minus the step, the opposite
                // turn to the branch above.
                boidCtrl.Model.Direction = Quaternion.AngleAxis(360 - Model.avoidanceRotDegStep, Vector3.up) * boidCtrl.forward;
                rightWasLast = true;
            }

            if(currTimeOneDirection <= 0)
            {
                // With timeOneDirection 0.5 and a 0.1 tick, a chosen side holds for five ticks.
                currTimeOneDirection = Model.timeOneDirection;
            }
            currTimeOneDirection -= boidCtrl.Model.TickInterval;

            // Zeroing y keeps avoidance in the horizontal plane.
            boidCtrl.Model.Direction.y = 0;

            var maxSqrLength = (raycaster.Model.rayLength*raycaster.Model.rayLength);
            // With rayLength 10 and a nearest hit at distance 5, proximity is 1 - 25/100 = 0.75,
            // so with multiplier 3 the boid turns at 2.25 times its base rotation speed.
            var proximity = 1 - raycaster.SqrMinDistToObstacle / maxSqrLength;
            var evadeCoefficient = proximity * Model.avoidanceRotMultiplier;
            boidCtrl.Model.CurrRotSpeed = boidCtrl.Model.RotationSpeed * evadeCoefficient;
        }
    }

    public class BoidObstacleAvoidanceController : BaseController<BoidObstacleAvoidanceModel>
    {
    }
}
