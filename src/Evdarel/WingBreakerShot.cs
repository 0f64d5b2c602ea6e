/*
 * A shot whose speed, lifetime, impact force and damage can be scaled by one factor before firing,
 * and which can tear the wing off a plane it touches. The model stores the configured values in
 * Awake; SetProportionalVars multiplies the live values, and DestroyMe puts them back, so each
 * pooled reuse starts from the originals. On a trigger contact, a coroutine detaches any rope
 * hooked to the plane and adds a crash animation, and then the base handling deals damage.
 */
using System;
using UnityEngine;
using System.Collections;
using Evdarel.Tooling;

namespace Evdarel{
    [System.Serializable]
    public class WingBreakerShotModel : ShotModel
    {
        /// <summary>
        /// These fields are not serialized, so they hold only what SaveOriginalVars captured at
        /// runtime.
        /// </summary>
        float origSpeed;
        float origLifeTime;
        float origImpact;
        float origDamge;

        public void SaveOriginalVars()
        {
            origSpeed = speed;
            origLifeTime = lifeTime;
            origImpact = impactForce;
            origDamge = damage;
        }
        public void Reset()
        {
            speed = origSpeed;
            lifeTime = origLifeTime;
            damage = origDamge;
            impactForce = origImpact;
        }
    }
    public sealed class WingBreakerShotView : ShotView<WingBreakerShotModel, WingBreakerShotController>
    {
        /// <summary>
        /// The scaling compounds: calling it twice with 0.5 turns speed 2 into 0.5, so it relies on
        /// the reset in DestroyMe between uses.
        /// </summary>
        public void SetProportionalVars(float l)
        {
            Model.speed *= l;
            Model.lifeTime *= l;
            Model.impactForce *= l;
            Model.damage *= l;
        }

        public override void Awake()
        {
            RegisterUpdate();
            // Values are captured before base.Awake runs, so they are the configured ones.
            Model.SaveOriginalVars();
            base.Awake();
        }

        private void Reset()
        {
            // Clears rigidbody velocity and stops the running coroutines as well as restoring the
            // model.
            GetComponent<Rigidbody>().velocity = Vector3.zero;
            Model.Reset();
            StopAllCoroutines();
        }

         public override void OnTriggerEnter(Collider other)
        {
            // The wing break runs on any contact with a collider that has a plane view among its
            // parents, whether or not the base handling then damages that plane.
            StartCoroutine(BreakWing(1f, other));
            base.OnTriggerEnter(other);
        }

        private IEnumerator BreakWing(float transitionDuration, Collider other)
        {
            IPlaneAIView plane = other.GetComponentInParent<IPlaneAIView>();

            if (plane != null)
            {
                if (plane.IsHooked)
                    plane.HookedBy.DetachRope(false);
                plane.myTransform.gameObject.AddComponent<WingLostCrashAnimation>();
            }

            yield return null;
        }

        public override void DestroyMe()
        {
            if (!enabled) return;
            base.DestroyMe();
            // The reset happens only after a real pool return, since DestroyMe returns early on a
            // disabled component.
            Reset();
        }
    }
    public class WingBreakerShotController : ShotController<WingBreakerShotModel>
    {
    }
}
