/*
 * Defines the close-range gun's tuning data and its view. While the button is held the view is in
 * a drawing state with a firing particle, audio and light rumble. Each shot sphere-casts a short
 * span ahead, damages the first qualifying actor and snake segments, and switches between firing,
 * attacking and hit particles. Damage per shot is scaled by Time.timeScale. Leaving LEVEL while
 * unpaused hides all particles and ends drawing.
 */
using System;
using UnityEngine;
using Evdarel;
using Rewired;

namespace Evdarel
{
    /// <summary>
    /// Model class for Close Range Gun
    /// </summary>
    [System.Serializable]
    public class CloseRangeGunModel : WeaponModel
    {
        [Tooltip("CloseRange variables")]
        public Transform firingParticle;
        public Transform attackingParticle;
        public Transform hitParticle;
        /// <summary>
        /// The sphere cast begins raycastStart units ahead along forward, has radius raycastWidth
        /// and travels raycastRange.
        /// </summary>
        public float raycastStart = 10.0f;
        public float raycastWidth = 10.0f;
        public float raycastRange = 10.0f;
        /// <summary>
        /// Damage per shot before amplifier and time-scale scaling.
        /// </summary>
        public float ticDamage = 1.0f;
    }

    /// <summary>
    /// View class for Close Range Gun
    /// </summary>
    public class CloseRangeGunView : WeaponView<CloseRangeGunModel, CloseRangeGunController>
    {
        private const int DamageableLayer = 13;

        /// <summary>
        /// True between an accepted press and the following release; it keeps the press effects
        /// from restarting.
        /// </summary>
        private bool drawing;

        public override void Awake()
        {
            RegisterGameState();
            base.Awake();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            if (e.Value != GameModel.State.LEVEL && !GameView.Instance.Paused)
            {
                Model.hitParticle.gameObject.SetActive(false);
                Model.firingParticle.gameObject.SetActive(false);
                Model.attackingParticle.gameObject.SetActive(false);
                drawing = false;
            }
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1.0f, bool forceShooting = false)
        {

            // A release still passes during cooldown so drawing can end.
            if (!CanShoot && !forceShooting || IsCoolingDown && isPressed)
            {
                return;
            }

            if (isPressed)
            {
                // Drawing only starts when it is not already active and the controller's
                // HasNoCooldown check passes for the current time.
                if (!drawing && Controller.HasNoCooldown(Time.time))
                {
                    drawing = true;
                    
                    Model.firingParticle.gameObject.SetActive(true);
                    PlayAudioActionObject(true);
                    pressedVibrate();
                }
            }
            else
            {
                if (drawing)
                {
                    drawing = false;
                    Model.firingParticle.gameObject.SetActive(false);
                    Model.attackingParticle.gameObject.SetActive(false);
                    Model.hitParticle.gameObject.SetActive(false);
                    StopAudioActionObject();

                    if (owner is PlayerView)
                    {
                        PlayerView pView = (PlayerView)owner;
                        pView.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON);
                    }
                    else if(owner is PlayerCoopView)
                    {
                        PlayerCoopView pView = (PlayerCoopView)owner;
                        CoopPlayer coop = getCoopPlayerOnWeapon();
                        pView.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON, coop.Controller);
                        coop.Controller.StopVibration();
                    }
                }
            }
            // The base trigger is called on both press and release, always with forceShooting
            // false.
            base.ShootTrigger(isPressed, damageAmplifier, false);
        }

        private void pressedVibrate()
        {
            if (owner is PlayerView)
            {
                PlayerView pView = (PlayerView)owner;
                pView.Vibrate(0.05f, 0.05f, RumbleTypeEnum.WEAPON);
            }
            if(owner is PlayerCoopView)
            {
                PlayerCoopView pView = (PlayerCoopView)owner;
                CoopPlayer coop = getCoopPlayerOnWeapon();
                pView.Vibrate(0.05f, 0.05f, RumbleTypeEnum.WEAPON, coop.Controller);
            }
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1.0f)
        {
            CooldownTime = ShotCooldown;
            // we don't need an actual object, since its a raycast now
            RaycastHit[] hitsBroad = Physics.SphereCastAll(transform.position + transform.forward * (Model.raycastStart), Model.raycastWidth, transform.forward, Model.raycastRange);
            if (hitsBroad.Length > 0)
            {
                for (int i = 0; i < hitsBroad.Length; i++)
                {
                    if (hitsBroad[i].collider.gameObject.tag == "SmallFish" ||
                        hitsBroad[i].collider.gameObject.tag == "Player" ||
                        hitsBroad[i].collider.gameObject.tag == "Fisher" ||
                        hitsBroad[i].collider.gameObject.tag == "FortuneHunter" ||
                        hitsBroad[i].collider.gameObject.tag == "Enemy" ||
                        hitsBroad[i].collider.gameObject.layer == DamageableLayer)
                    {
                        ISkyActorView instigator = hitsBroad[i].collider.GetComponentInParent<ISkyActorView>() ?? hitsBroad[i].collider.GetComponentInChildren<ISkyActorView>();
                        if (instigator != null && instigator != owner)
                        {
                            // On a hit the attack particle is aimed at the target and the hit
                            // particle is moved onto it, while the firing particle is hidden.
                            Model.attackingParticle.gameObject.SetActive(true);
                            Model.hitParticle.gameObject.SetActive(true);

                            Model.hitParticle.transform.position = hitsBroad[i].collider.gameObject.transform.position;

                            Model.firingParticle.gameObject.SetActive(false);
                            Model.attackingParticle.LookAt(hitsBroad[i].collider.gameObject.transform.position);

                            if (owner is PlayerView)
                            {
                                PlayerView pView = (PlayerView)owner;
                                pView.Vibrate(0.25f, 0.25f, 0.2f, RumbleTypeEnum.WEAPON);
                            }

                            if(owner is PlayerCoopView)
                            {
                                PlayerCoopView pView = (PlayerCoopView)owner;
                                CoopPlayer coop = getCoopPlayerOnWeapon();
                                pView.Vibrate(0.25f, 0.25f, RumbleTypeEnum.BOTH, coop.Controller);
                            }

                            // Example: ticDamage 1 × amplifier 2 × timeScale 0.5 = 1.
                            instigator.GotAttackedBy(owner, Model.ticDamage * damageAmplifier * Time.timeScale);
                            // Only one actor is damaged per shot. Breaking here also skips the
                            // reset below, so the attack and hit particles stay visible.
                            break;
                        }
                    }
                    else if (hitsBroad[i].collider.gameObject.tag == "GasTank")
                    {
                    }
                    else if (hitsBroad[i].collider.gameObject.GetComponent<SnakeFollowSegment>() != null)
                    {
                        hitsBroad[i].collider.gameObject.GetComponent<SnakeFollowSegment>().TakeDamage(Model.ticDamage * damageAmplifier * Time.timeScale);
                    }

                    // Every hit that did not damage an actor returns the particles to the firing
                    // look and gives a light rumble.
                    pressedVibrate();
                    Model.attackingParticle.gameObject.SetActive(false);
                    Model.hitParticle.gameObject.SetActive(false);
                    Model.firingParticle.gameObject.SetActive(true);
                }
            }
            else
            {
                // An empty cast shows the firing particle alone.
                pressedVibrate();
                Model.attackingParticle.gameObject.SetActive(false);
                Model.hitParticle.gameObject.SetActive(false);
                Model.firingParticle.gameObject.SetActive(true);

            }
        } // end shooting

        
    }
}
