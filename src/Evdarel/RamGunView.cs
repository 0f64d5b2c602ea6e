/*
 * Fires a ram. Each accepted shot starts a coroutine pair that slides the ram shield forward,
 * deals one sphere-cast hit at full extension, then slides the shield back to its rest position.
 * inAnimation means shots that arrive mid-animation still rumble but start no second ram. Awake
 * records the rest position that both coroutines lerp from or to. The particles and the optional
 * line follow the shield through the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class RamGunView : WeaponView<RamGunModel, RamGunController>
    {
        /// <summary>
        /// Set from the start of a ram until RamAnimationEnd finishes. It blocks overlapping rams.
        /// </summary>
        bool inAnimation = false;

        public RamGunView() : base()
        { 
        }

        public override void Awake()
        {
            inAnimation = false;
            Model.myLine.enabled = false;
            // Overwrites the serialized offset with the shield's current local position, which
            // becomes the rest point for both animations.
            Model.startPositionOffset = Model.ramShield.localPosition;

            Model.attackingParticle.gameObject.SetActive(false);
            Model.exhaustParticle.gameObject.SetActive(false);

            RegisterGameState();
            base.Awake();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            //during this time going dead
            if ((e.Value != GameModel.State.LEVEL && e.Value != GameModel.State.PAUSE) && Model.attackingParticle != null)
            {
                Model.attackingParticle.gameObject.SetActive(false);
            }
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1)
        {
            // Passes the shot cooldown on every call, even when a ram is already animating.
            TriggerShotEvent(Model.shotCooldown, true);

            if (owner is PlayerView)
            {
                PlayerView p = owner as PlayerView;
                p.Vibrate(0.5f, 0.5f, 0.4f, RumbleTypeEnum.WEAPON);
            }

            if (owner is PlayerCoopView)
            {
                PlayerCoopView p = owner as PlayerCoopView;
                CoopPlayer coopPlayer = getCoopPlayerOnWeapon();
                if (coopPlayer != null)
                {
                    p.Vibrate(0.5f, 0.5f, 0.4f, RumbleTypeEnum.WEAPON, coopPlayer.Controller);
                }

                if (coopPlayer != null)
                {
                    p.Vibrate(0.5f, 0.5f, 0.4f, RumbleTypeEnum.WEAPON, coopPlayer.Controller);
                }
                else
                {
                    p.Vibrate(0.5f, 0.5f, 0.4f, RumbleTypeEnum.WEAPON);
                }
            }
 
            // Only one ram animation runs at a time. Extra calls end after the rumble.
            if (!inAnimation)
            {
                inAnimation = true;
                StartCoroutine(RamAnimationStart(damageAmplifier));
            }
        }

        /// <summary>
        /// Damages all actors hit by a sphere cast in front of the ram shield.
        /// </summary>
        /// <param name="damageAmplifier">multiplier applied to the attack damage</param>
        public void InstantDamageInSphere(float damageAmplifier)
        {
            // Sweeps a sphere of radius raycastWidth from the shield along its forward axis for
            // raycastRange. No layer mask is applied.
            RaycastHit[] newTargets = Physics.SphereCastAll(Model.ramShield.position,
                                                            Model.raycastWidth,
                                                            Model.ramShield.forward,
                                                            Model.raycastRange);
            if (newTargets.Length > 0)
            {
                HashSet<ISkyActorView> damagedActors = new HashSet<ISkyActorView>();
                for (int i = 0; i < newTargets.Length; i++)
                {
                    // Player-tagged colliders are not in this list, so they take no ram damage.
                    // Untagged hits are ignored.
                    if (newTargets[i].collider.gameObject.tag == "SmallFish" || newTargets[i].collider.gameObject.tag == "Enemy"
					|| newTargets[i].collider.gameObject.tag == "Detachable" || newTargets[i].collider.gameObject.tag == "Fisher"
					|| newTargets[i].collider.gameObject.tag == "FortuneHunter")
                    {
                        // The actor is looked up in the collider's parents first, then its
                        // children. The owner is excluded.
                        ISkyActorView controller = newTargets[i].collider.GetComponentInParent<ISkyActorView>() ?? 
				   newTargets[i].collider.GetComponentInChildren<ISkyActorView>();
                        if (controller != null && controller != owner && damagedActors.Add(controller))
                        {
                            // Flat damage once per actor, even when several of its colliders
                            // are hit.
                            controller.GotAttackedBy(owner, Model.attackDamage * damageAmplifier);
                        }
                    }
                    else if (newTargets[i].collider.gameObject.tag == "GasTank") {  //nothing 
                    }
                }
            }
        }


        public IEnumerator RamAnimationStart(float damageAmplifier)
        {
            Model.exhaustParticle.gameObject.SetActive(true);
            if (Model.drawLine)
            {
                Model.myLine.enabled = true;
            }

            Vector3 startposition = Model.startPositionOffset;
            // The forward stroke moves the shield frontAnimationRange along its local z axis from
            // the rest point.
            Vector3 endposition = Model.startPositionOffset + new Vector3(0f, 0f, Model.frontAnimationRange);
            float timer = 0f;

            while (timer < Model.frontAnimationTime)
            {
                timer += Time.deltaTime;
                // Progress is timer divided by frontAnimationTime. With 0.2 s and a deltaTime of
                // 0.05, t runs 0.25, 0.5, 0.75 and 1. Lerp clamps any overshoot.
                Model.ramShield.localPosition = Vector3.Lerp(startposition, endposition, ((1f / Model.frontAnimationTime) * timer));
                if (Model.drawLine)
                {
                    // The second line point tracks the shield, so the line stretches with it.
                    Model.myLine.SetPosition(1, Model.ramShield.localPosition);
                }
                yield return new WaitForEndOfFrame();
            }
            // Snaps to the exact end point, since the last frame can overshoot or the loop can be
            // skipped when the time is zero.
            Model.ramShield.localPosition = endposition;

            Model.attackingParticle.position = Model.ramShield.position;
            Model.attackingParticle.localRotation = Model.ramShield.localRotation;
            Model.attackingParticle.gameObject.SetActive(true);

            // Damage is applied once, at full extension, not along the way.
            InstantDamageInSphere(damageAmplifier);

            // The return stroke is a separate coroutine. inAnimation stays set until it finishes.
            StartCoroutine(RamAnimationEnd());
        }

        public IEnumerator RamAnimationEnd()
        {
            // The return stroke starts from wherever the shield actually is.
            Vector3 startposition = Model.ramShield.localPosition;
            Vector3 endposition = Model.startPositionOffset;
            float timer = 0f;

            while (timer < Model.backAnimationTime)
            {
                timer += Time.deltaTime;
                Model.ramShield.localPosition = Vector3.Lerp(startposition, endposition, ((1f / Model.backAnimationTime) * timer));
                if (Model.drawLine)
                {
                    Model.myLine.SetPosition(1, Model.ramShield.localPosition);
                }
                yield return new WaitForEndOfFrame();
            }
            Model.ramShield.localPosition = endposition;
            if (Model.drawLine)
            {
                Model.myLine.enabled = false;
            }

            Model.attackingParticle.gameObject.SetActive(false);
            Model.exhaustParticle.gameObject.SetActive(false);
            // Clearing the flag here is what allows the next ram.
            inAnimation = false;
        }
    }
}
