/*
 * A boomerang knife that flies out to a target point, turns, and homes back to its owner. The
 * target is fixed on the first tick after activation from the owner's forward direction and the
 * knife's own forward range. Outbound the knife eases toward the target; once within reach it
 * flips and accelerates back, steering toward the owner until close enough to be pooled. It
 * replaces the base trigger handling: walls send it back early, and anything else is handed to the
 * controller for damage, so a knife is not consumed by hits.
 */
using System;
using UnityEngine;
using Evdarel.Tooling;

namespace Evdarel{

    [System.Serializable]
    public class ThrowingKnifeModel : ShotModel
    {
        [Header("Throwing Knife")]
        public float range;
        public float ownerForwardMultiplier;
        public float returningAcceleration;
        public float rotationSpeed;
    }

    public sealed class ThrowingKnifeView : ShotView<ThrowingKnifeModel, ThrowingKnifeController>
	{
        /// <summary>
        /// Null means the target is not computed yet; Activate resets it so each throw gets a new
        /// target.
        /// </summary>
        private Vector3? targetPos = null;
        private bool isReturing = false;
        private float currSpeed = 0f;

        /// <summary>
        /// Both values are compared with squared distances, so they are thresholds of about 1.73
        /// and 1.41 units.
        /// </summary>
        private float targetPosReachOffset = 3f;
        private float ownerReachOffset = 2f;

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);

            targetPos = null;
            isReturing = false;
            currSpeed = 0f;
        }

        public override void OnFixedUpdate()
		{
			if(GameView.Instance.Paused || !enabled) return;

            if(targetPos == null)
            {
                // Owner must be set before the first tick, because the target and the return check
                // both read its transform.
                targetPos = transform.position + Owner.myTransform.forward * Model.ownerForwardMultiplier + transform.forward * Model.range;
            }

            if(!isReturing && Vector3.SqrMagnitude(targetPos.Value - transform.position) < targetPosReachOffset)
            {
                transform.Rotate(0f, 180f, 0f);
                isReturing = true;
            }

            if(isReturing && Vector3.SqrMagnitude(Owner.myTransform.position - transform.position) < ownerReachOffset)
            {
                // The tick goes on after DestroyMe, so the knife still moves once more this step.
                DestroyMe();
            }

            if(!isReturing)
            {
                // Each tick covers a fraction speed times step of the remaining distance, so the
                // knife slows as it nears the target.
                transform.position = Vector3.Lerp(transform.position, targetPos.Value, Model.speed * Time.fixedDeltaTime);
            }
            else
            {
                // The return speed starts at 0 and grows by returningAcceleration per second,
                // capped at Model.speed, which here acts as a distance per step.
                currSpeed = Mathf.Clamp(currSpeed + Model.returningAcceleration * Time.fixedDeltaTime, 0f, Model.speed);
                transform.Translate(0f, 0f, currSpeed);
                transform.rotation = Quaternion.Lerp(transform.rotation, 
                                                     Quaternion.LookRotation(Owner.myTransform.position - transform.position, Vector3.up), 
                                                     Model.rotationSpeed * Time.fixedDeltaTime);
            }
		}

        public override void OnTriggerEnter(Collider other)
        {
            if(other.gameObject.layer == (int)Layer.Wall)
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet, transform.position);
                transform.Rotate(0f, 180f, 0f);
                // Hitting a wall starts the return without reaching the target; the target check
                // is then skipped because isReturing is already true.
                isReturing = true;
            }
            else
            {
                // Called with no amplifier, so the knife deals Model.damage as it is.
                Controller.DoDamage(other, transform.position, Owner);
            }
        }
    }

    public class ThrowingKnifeController : ShotController<ThrowingKnifeModel>
    {
        /// <summary>
        /// Tags decide both the hit particle and the damage; small fish and players take damage but
        /// get no particle.
        /// </summary>
        public void DoDamage(Collider collider, Vector3 hitPoint, ISkyActorView owner, float damageAmplifier = 1f)
        {
            // enemy hit particle
            if(collider.gameObject.CompareTag(Tags.Enemy) || collider.gameObject.CompareTag(Tags.Fisher) || collider.gameObject.CompareTag(Tags.FortuneHunter))
            {
                ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpBullet, hitPoint);
            }

            // DAMAGE
            if(collider.gameObject.CompareTag(Tags.SmallFish) || collider.gameObject.CompareTag(Tags.Player) || collider.gameObject.CompareTag(Tags.Enemy) || collider.gameObject.CompareTag(Tags.Fisher) || collider.gameObject.CompareTag(Tags.FortuneHunter))
            {
                // The actor is looked up in parents first, then children; the owner is never
                // damaged.
                ISkyActorView takenDamageView = collider.gameObject.GetComponentInParent<ISkyActorView>() ?? collider.gameObject.GetComponentInChildren<ISkyActorView>();

                if(takenDamageView != null && takenDamageView != owner)
                {
                    takenDamageView.GotAttackedBy(owner, (Model.damage * damageAmplifier), false);
                }
            }
        }
    }
}
