/*
 * Drives a crash dive toward the landing hinge object. Start pauses the Pausable with this
 * component excluded, points the plane at the hinge, and switches the rigidbody to free physics
 * with a downward impulse. During LEVEL, each physics step pushes the plane forward, takes
 * progress from how far it has dropped, and rolls it toward many full turns. Once the plane is at
 * or below the hinge height, it asks the parent sky actor to vanish.
 */
using UnityEngine;
using Utils.Behaviours;

namespace Evdarel
{
    public class WingLostCrashAnimation : ProceduralAnimation
    {
        private Transform targetPoint;


        private float rotationTillCrash = 7200f;
        private Vector3 futurePos;

        public override void Start()
        {
            // This call must come first, because base.Start assigns rigid, which the physics setup
            // below uses.
            base.Start ();
            targetPoint = GameObjectHolder.Instance.RequestGameObject(GameObjectHolder.GameObjectType.LandingAirplaneHinge).transform;
            initalPos = transform.position;
            targetPos = targetPoint.position;
            transform.position = initalPos;
            paus = GetComponent<Pausable>();
            paus.ExcludeMonoBehaviours.Add(this);
            paus.Pause();
            Vector3 direction = targetPos - initalPos;
            initalRot = Quaternion.LookRotation(direction);
            transform.rotation = initalRot;
            initalLocalRot = transform.localRotation.eulerAngles;
            targetLocalRot = initalLocalRot;
            // 7200 degrees is 20 full rolls spread over the descent.
            targetLocalRot.z = rotationTillCrash;

            rigid.useGravity = true;
            rigid.isKinematic = false;
            // Drag and angular drag drop to a fifth of their values.
            rigid.drag *= 0.2f;
            rigid.angularDrag *= 0.2f;
            rigid.constraints = RigidbodyConstraints.None;
            Vector3 force = Vector3.up * -30f;
            // Scaling the impulse by mass gives a velocity change of 30 along the plane's local
            // down, whatever its mass.
            rigid.AddRelativeForce(force * rigid.mass, ForceMode.Impulse);

        }


        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if(GameView.Instance.CurrentState != GameModel.State.LEVEL) {
                return;
            }

            //set the z rotation till you crashed
            Vector3 currentPos = transform.position;
            if(currentPos.y > targetPos.y) {

                rigid.AddForce(transform.forward * 5f, ForceMode.Acceleration);

                // Progress comes from height, not time. Starting at y 100 with the hinge at y 0,
                // reaching y 50 gives l = 0.5 and a roll halfway from the initial z to 7200.
                l = Mathf.InverseLerp(initalPos.y,targetPos.y, transform.position.y);
                e = Utils.Ease.GetEase(Utils.Ease.EaseFunctions.ExponentialEaseInOut, l, 0f, 1f );
                futurePos	 = Vector3.Lerp(initalPos, targetPos, (e + 0.02f));
                transform.LookAt(futurePos);
                // Only z differs between the two euler vectors, so x and y stay at their initial
                // local values while the roll advances.
                transform.localRotation = Quaternion.Euler(Vector3.Lerp(initalLocalRot, targetLocalRot, l));
            } else {
                // Vanish is requested on every fixed step spent at or below the target height
                // while the state is LEVEL.
                if (GetComponentInParent<ISkyActorView> () != null) {
                    GetComponentInParent<ISkyActorView> ().Vanish (3f);
                }
            }


        }

    }

}
