/*
 * Crossbow weapon whose projectile strength follows how long the button was held. OnFixedUpdate
 * works only in the LEVEL state. It raises myTimer toward chargeTime while charging, drains it by
 * dechargeRate otherwise, and passes the resulting 0–1 progress to CrossBowVisual. Every release
 * that passes the guard calls InstantiateShot directly, whatever the charge. That shot spawns a
 * pooled projectile, pushes the owner back by recoil scaled with charge, and resets the timer. The
 * visual component is looked up on entering LEVEL.
 */
using System;
using System.Collections;
using UnityEngine;
using Evdarel;

namespace Evdarel
{
    /// <summary>
    /// View class for Crossbow weapon
    /// </summary>
    public class CrossBowView : WeaponView<CrossBowModel, CrossBowController>
    {
        float myTimer;
        private bool chargeSound;
        private bool charging;
        private bool lockedafterfire;
        /// <summary>
        /// Charge as a 0–1 fraction of chargeTime, recomputed at the end of each fixed step.
        /// </summary>
        float chargeProgress;
        
        /// <summary>
        /// Null until the LEVEL state is entered; visual updates are skipped while it is null.
        /// </summary>
        CrossBowVisual CBV;

        public override void Awake()
        {
            RegisterFixedUpdate();
            RegisterGameState();
            base.Awake();
            // Keeps the inspector's recoil value before anything changes Model.recoil.
            Model.originalRecoil = Model.recoil;
            // Each bow-string line renderer is drawn with two points.
            Model.LR_L.positionCount = 2;
            Model.LR_R.positionCount = 2;

        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // Pausing keeps the charge; any state other than LEVEL or PAUSE discards it.
            if (e.Value != GameModel.State.LEVEL && e.Value != GameModel.State.PAUSE)
            {
                // reset weapon timer
                myTimer = 0;
                charging = false;
                lockedafterfire = false;
            }

            if(e.Value == GameModel.State.LEVEL)
            {
                CBV = owner.myTransform.GetComponentInChildren<CrossBowVisual>(); 
            }
        }

        public override void OnFixedUpdate()
        {            
            
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                if (myTimer > 0 && !charging) //release when let go of the button
                {
                    myTimer -= Model.dechargeRate;
                    if (myTimer <= 0)
                    {
                        myTimer = 0f;
                    }
                }
                else if(charging)
                {
                    if (owner is PlayerView)
                    {
                        PlayerView pView = (PlayerView)owner;
                        // Rumble uses the progress from the previous step, since chargeProgress is
                        // updated only after this.
                        pView.Vibrate(0.05f * chargeProgress, 0.05f * chargeProgress, RumbleTypeEnum.WEAPON);
                    }

                    // The timer can pass chargeTime by less than one fixed step, but InverseLerp
                    // clamps the progress to 1.
                    if (myTimer < Model.chargeTime)
                    {
                        myTimer += Time.fixedDeltaTime;
                    }
                }

                // Example: chargeTime 1.5 and timer 0.75 give progress 0.5.
                chargeProgress = Mathf.InverseLerp(0, Model.chargeTime, myTimer);
                if (CBV != null)
                {
                    CBV.UpdateChargeVisual(chargeProgress);
                    CBV.UpdateLineRenderers(GraphicWeapon, owner);
                }

            }
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1.0f, bool forceShooting = false)
        {
            if (!CanShoot && !forceShooting || IsCoolingDown && isPressed)
            {
                return;
            }

            if (isPressed)
            {
                charging = true;
                if (!Model.chargeSent)
                {
                    Model.chargeSent = true;
                    // Event happens on: Fish Cooper Player
                    TriggerChargeEvent(Model.chargeTime, true);
                }

                if (!lockedafterfire && !chargeSound)
                {
                    chargeSound = true;
                    PlayAudioActionObject(false);
                }
            }
            else
            {
                Model.chargeSent = false;
                TriggerChargeEvent(0, true);

                charging = false;
                
                // Release fires even with little charge. A release with no charge gives a shot of
                // strength 0 and no recoil.
                InstantiateShot(transform.rotation);
                if (lockedafterfire)
                {
                    lockedafterfire = false;
                }

                if (owner is PlayerView)
                {
                    PlayerView pView = (PlayerView)owner;
                    pView.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON);
                }
            }
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1.0f)
        {
            CooldownTime = ShotCooldown;

            // Event happens on: Fish Cooper Player
            TriggerShotEvent(Model.dechargeRate, true);

            // Strength in 0–1 is read before the timer is reset further down.
            var chargeStength = Mathf.InverseLerp(0, Model.chargeTime, myTimer);
            
            if (chargeSound)
            {
                chargeSound = false;

                if (owner is PlayerView)
                {
                    PlayerView pView = (PlayerView)owner;
                    pView.Vibrate(0.5f * chargeStength, 0.5f * chargeStength, 0.5f * chargeStength, RumbleTypeEnum.WEAPON);
                }
            }
            if (owner.myRigidbody != null)
            {
                // The recoil impulse points backwards along the weapon; recoil 10 at strength 0.5
                // gives an impulse of 5.
                owner.myRigidbody.AddForce(-transform.forward * Model.recoil * chargeStength, ForceMode.Impulse);
            }

            TriggerShotEvent(Model.shotCooldown, true);
            Vector3 spawnPoint = transform.position;
            var direction = rot * Vector3.forward;
            direction = direction.normalized;
            spawnPoint = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            // The projectile comes from the game's object pool at the weapon's position with the
            // given rotation.
            Transform shot = GameView.Instance.GetObjectFromPool(shotPrefab.gameObject, spawnPoint, rot).transform; 
            WingBreakerShotView wBreaker = shot.GetComponent<WingBreakerShotView>();
            wBreaker.SetProportionalVars(chargeStength);
            // Resetting here makes each shot charge again from zero.
            myTimer = 0;

            if (shot != null)
            {
                IShotView shooted = shot.GetComponent<IShotView>();
                if (shooted != null)
                {
                    shooted.SetOwner(owner);
                    shooted.SetWeapon(this);
                    // An amplifier of exactly 1 is treated as no amplification.
                    if (damageAmplifier != 1)
                    {
                        shooted.AddAmplifier(damageAmplifier);
                    }

                    PlayAudioActionObject(false);
                }
                else
                {
                    Debug.LogError("Weapon instantiated Shot but couldn't get its ShotView. On: " + gameObject);
                }
            }
            else
            {
                Debug.LogError("Weapon instantiated Shot but couldn't get its Transform. On: " + gameObject);
            }
            SetLastShot(shot.gameObject);
        }

        public IEnumerator SimulateAnAutoFireShot()
        {
            Controller.ShootTrigger(true, Time.time);
            yield return new WaitForEndOfFrame();
            Controller.ShootTrigger(false, Time.time);
        }
    }
}
