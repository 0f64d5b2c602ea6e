/*
 * Drives a charge-and-release weapon. ShootTrigger records presses and releases into flags, and
 * OnFixedUpdate accumulates myTimer while charging and drains it otherwise. A shot fires either
 * automatically from OnFixedUpdate once the timer reaches chargeTime, or on release when
 * fireAutomatically is off. InstantiateShot then either performs a line shot, handing its hits to
 * the controller's DealLineDamage, or falls back to the base projectile. After an automatic shot,
 * lockedafterfire can block further charging until the button is released. Leaving the LEVEL state
 * while unpaused resets the charge.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Evdarel;
using Rewired;

namespace Evdarel
{
    public class ChargeGunView : WeaponView<ChargeGunModel, ChargeGunController>
    {
        /// <summary>
        /// Charge in seconds of fixed time. Reaching Model.chargeTime means charged, and it drains
        /// by dechargeRate per fixed step while the button is up.
        /// </summary>
        private float myTimer;
        /// <summary>
        /// Grows while auto-firing at full charge and drives the eased growth of
        /// currentLineShotRange. It is reset to 0 once the weapon is idle.
        /// </summary>
        float lineTimer;
        private bool chargeSound;
        private bool charging;
        /// <summary>
        /// Set after an automatic shot when releaseButtonToRecharge is on. While set, OnFixedUpdate
        /// neither charges nor drains, and only a release clears it.
        /// </summary>
        private bool lockedafterfire;
        /// <summary>
        /// Reused buffer for the non-piercing line shot, cleared at the start of each such shot.
        /// </summary>
        private List<RaycastHit> _hits = new List<RaycastHit>();

        public bool LockedCharging
        {
            get { return lockedafterfire; }
        }
        
        public bool IsCharged
        {
            get { return myTimer >= Model.chargeTime; }
        }

        public bool IsCharging
        {
            get { return charging; }
        }

        /// <summary>
        /// Last hit that this weapon has done
        /// </summary>
        public RaycastHit WeaponHit { get; private set; }

        /// <summary>
        /// Is charge gun currently firing a harpoon thrust
        /// </summary>
        public bool IsFiring { get; private set; }

        public override void Awake()
        {
            // Registering here is what makes OnFixedUpdate and OnGameStateChanged get called for
            // this weapon.
            RegisterFixedUpdate();
            RegisterGameState();
            base.Awake();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // The check on Paused means a pause keeps the current charge, while any other state
            // besides LEVEL discards it.
            if (e.Value != GameModel.State.LEVEL && !GameView.Instance.Paused)
            {
                // reset weapon timer
                Controller.ToggleChargeEffect(false);
                myTimer = 0;
                charging = false;
                lockedafterfire = false;
            }
        }

        public override void OnFixedUpdate()
        {
            // While paused the timer neither charges nor drains.
            if(GameView.Instance.Paused)
            {
                return;
            }

            // accept longer button time - lock controlls after firing until next button up
            if (!lockedafterfire)
            {
                // Drain while released, clamped at zero; e.g. timer 0.5 with dechargeRate 0.1
                // reaches 0 after five fixed steps.
                if (myTimer > 0 && !charging)
                {
                    myTimer -= Model.dechargeRate;
                    if (myTimer <= 0)
                    {
                        myTimer = 0f;
                    }
                }
                else if (charging)
                {

                    if (owner is PlayerView)
                    {
                        PlayerView pView = (PlayerView) owner;
                        if (Model.VibrateOnCharge)
                        {
                            // Rumble strength follows charge progress: chargeTime 2 and timer 0.5
                            // give 0.25.
                            var vibrate = Mathf.InverseLerp(0, Model.chargeTime, myTimer);
                            pView.Vibrate(vibrate, vibrate,0.1f, RumbleTypeEnum.WEAPON);
                        }
                    }

                    if (owner is PlayerCoopView && Model.VibrateOnCharge)
                    {
                        PlayerCoopView pView = (PlayerCoopView)owner;
                        
                        // When a coop player holds this weapon, only that player's controller
                        // rumbles; otherwise the default overload is used.
                        CoopPlayer coop = getCoopPlayerOnWeapon();
                        if(coop != null)
                        {
                            pView.Vibrate(0.2f, 0.2f, 0.1f, RumbleTypeEnum.WEAPON, coop.Controller);
                        }
                        else
                        {
                            pView.Vibrate(0.2f, 0.2f, 0.1f, RumbleTypeEnum.WEAPON);
                        }
                    }

                    myTimer += Time.fixedDeltaTime;
                    if (myTimer >= Model.chargeTime)
                    {
                        if (Model.fireAutomatically)
                        {
                            // Mathf.Lerp clamps its factor, so time equals fullLineDuration ×
                            // lineTimer until lineTimer reaches 1. For example, duration 2 and
                            // lineTimer 0.5 give time 1, whose eased value then scales
                            // lineShotRange.
                            if (lineTimer < Model.fullLineDuration)
                            {
                                lineTimer += Time.deltaTime;
                                var time = Mathf.Lerp(0, Model.fullLineDuration, lineTimer);

                                var mapped = Model.LineRangeEasing.Evaluate(time);
                                Model.currentLineShotRange = Mathf.Lerp(0, Model.lineShotRange, mapped);
                            }
                            else
                            {
                                // Once lineTimer has passed fullLineDuration the line uses its
                                // full range.
                                Model.currentLineShotRange = Model.lineShotRange;
                            }

                            Controller.ToggleChargeEffect(false);
                            // Automatic shots always use amplifier 1, not the amplifier passed
                            // with the press.
                            Shoot(1f);
                            if (Model.ShootingSound != null)
                            {
                                audioObject.ChangeClip(Model.ShootingSound);
                            }

                            // reset time if not held
                            if (!Model.holdsCharge)
                            {
                                // With holdsCharge on, the timer stays at chargeTime, so while
                                // held and not locked the weapon can fire again on following
                                // steps.
                                myTimer = 0;
                            }
                            // lock controlls until release
                            if (Model.releaseButtonToRecharge)
                            {
                                lockedafterfire = true;
                            }
                        }
                        else
                        {
                            // Manual mode clamps at full charge and leaves firing to the release
                            // in ShootTrigger.
                            myTimer = Model.chargeTime; // holding - waiting for release to fire
                        }
                    }
                }
                else
                {
                    // Idle with no charge left: the line range collapses and its easing restarts
                    // from zero on the next charge.
                    Model.currentLineShotRange = 0;
                    lineTimer = 0;
                }
            }
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1.0f, bool forceShooting = false)
        {

            // This reads as (!CanShoot && !forceShooting) || (IsCoolingDown && isPressed). A
            // release still goes through during cooldown, so the charge state can be cleared.
            if (!CanShoot && !forceShooting || IsCoolingDown && isPressed)
            {
                return;
            }

            if (isPressed)
            {
                charging = true;
                // chargeSent makes the charge event fire once per press. It is cleared again on
                // release.
                if (!Model.chargeSent)
                {
                    Model.chargeSent = true;
                    // Event happens on: Fish Cooper Player
                    TriggerChargeEvent(Model.chargeTime, true);
                }

                // While locked after firing, a press marks charging but starts no sound or effect,
                // and OnFixedUpdate ignores it until release.
                if (!lockedafterfire)
                {
                    if (!chargeSound)
                    {
                        chargeSound = true;
                        PlayAudioActionObject(false);
                    }
                    Controller.ToggleChargeEffect(true);
                }
            }
            else
            {
                IsFiring = false;
                Model.chargeSent = false;
                TriggerChargeEvent(0, true);
                Controller.ToggleChargeEffect(false);
                charging = false;
                // Manual mode fires on release only at full charge, and uses the caller's
                // amplifier.
                if (Model.fireAutomatically == false && myTimer >= Model.chargeTime)
                {
                    Shoot(damageAmplifier);
                    if (Model.ShootingSound != null)
                    {
                        audioObject.ChangeClip(Model.ShootingSound);
                    }

                    // reset time if not held
                    if (!Model.holdsCharge)
                    {
                        myTimer = 0;
                    }
                }

                // This also runs right after a shot that reset the timer. It ends the charging
                // sound and swaps the clip back to ChargeSound for the next charge.
                if (myTimer < Model.chargeTime)
                {
                    chargeSound = false;
                    StopAudioActionObject();
                    if (Model.ChargeSound != null)
                    {
                        audioObject.ChangeClip(Model.ChargeSound);
                    }
                }

                // Releasing the button is the only thing that lifts the lock set after an
                // automatic shot.
                if (lockedafterfire)
                {
                    lockedafterfire = false;
                }

                if (owner is PlayerView)
                {
                    PlayerView pView = (PlayerView)owner;
                    pView.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON);
                }

                if (owner is PlayerCoopView)
                {
                    PlayerCoopView pView = (PlayerCoopView)owner;
                    CoopPlayer coop = getCoopPlayerOnWeapon();
                    if(coop != null)
                    {
                        pView.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON, coop.Controller);
                        coop.Controller.StopVibration();
                    }
                    else
                    {
                        pView.Vibrate(0f, 0f, 0f, RumbleTypeEnum.WEAPON);
                        pView.StopVibration();
                    }
                }
            }
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1.0f)
        {
            IsFiring = true;

            // Every shot, line or projectile, starts the weapon cooldown.
            CooldownTime = ShotCooldown;
            // Event happens on: Fish Cooper Player
            TriggerShotEvent(Model.dechargeRate, true);

            // chargeSound marks that a charging sound was started. The shot consumes it and gives
            // a stronger rumble.
            if (chargeSound)
            {
                chargeSound = false;

                if (owner is PlayerView)
                {
                    PlayerView pView = (PlayerView)owner;
                    pView.Vibrate(0.5f, 0.5f, 0.5f, RumbleTypeEnum.WEAPON);
                }

                if (owner is PlayerCoopView)
                {
                    PlayerCoopView pView = (PlayerCoopView)owner;
                    CoopPlayer coop = getCoopPlayerOnWeapon();
                    if(coop != null)
                    {
                        pView.Vibrate(0.5f, 0.5f, 0.5f, RumbleTypeEnum.WEAPON, coop.Controller);
                    }
                    else
                    {
                        pView.Vibrate(0.5f, 0.5f, 0.5f, RumbleTypeEnum.WEAPON);
                    }
                }
            }
            if (Model.lineshot)
            {
                RaycastHit[] hitsBroad = new RaycastHit[0];
                var hit = new RaycastHit();

                // Line shots only see layers in the game mode's path-finding raycast mask.
                var rayMask = GameModeSettings.Current.AIPathFindingRaycastMask;
                // Piercing shots use one sphere cast, and every hit in it is damaged further down.
                if (Model.piercing)
                {
                    hitsBroad = Physics.SphereCastAll(transform.position, Model.raycastWidth, transform.forward, Model.lineShotRange, rayMask);
                }

                if (Model.particleEffect)
                {
                    Controller.SpawnShotEffect(transform.position, transform.rotation);
                }

                if (Model.piercing == false)
                {
                    // WeaponHit is reset first, so a miss leaves no stale hit from an earlier
                    // shot.
                    hit = new RaycastHit();
                    WeaponHit = hit;
                    _hits.Clear();


                    var origin = transform.position;
                    var dir = transform.forward;

                    // Thin-ray hits are added before the distance-sorted sphere hits. The first
                    // valid entry wins, so any ray hit takes precedence over sphere hits.
                    var singleHits = Physics.RaycastAll(origin, dir, Model.lineShotRange, rayMask);
                    var multiHit = Physics.SphereCastAll(origin, Model.raycastWidth, dir, Model.lineShotRange, rayMask);
                    RaycastHit[] hitsSorted = multiHit.OrderBy(h => h.distance).ToArray();

                    _hits.AddRange(singleHits);
                    _hits.AddRange(hitsSorted);

                    // filter out some Objects, but preserve sorting order
                    int hits = _hits.Count;
                    var ownerTransform = owner.myTransform;
                    for (int i = 0; i < hits; i++)
                    {
                        var object1 = _hits[i].transform;

                        // skip weapons when picked up
                        if (object1.CompareTag("Detachable") || object1.CompareTag("Pickup") || object1 == ownerTransform)
                        {
                            continue;
                        }

                        // set WeaponHit to first valid hit and exit loop 
                        hit = _hits[i];
                        break;
                    }

                    // The collider stays null when every hit was filtered out, and then no damage
                    // is dealt.
                    if (hit.collider != null)
                    {
                        Controller.DealLineDamage(hit, owner, damageAmplifier);
                        WeaponHit = hit;
                    }
                }
                else
                {
                    // Every piercing hit is passed on, and DealLineDamage itself skips the owner's
                    // actor.
                    if (Model.piercing && hitsBroad.Length > 0)
                    {
                        for (int i = 0; i < hitsBroad.Length; i++)
                        {
                            Controller.DealLineDamage(hitsBroad[i], owner, damageAmplifier);
                        }
                    }
                }
            }
            else
            {
                // Weapons without lineshot fire the base projectile.
                base.InstantiateShot(rot, damageAmplifier);
            }
        }

       

        /// <summary>
        /// Simulates a tap: it sends a press, waits for the end of the frame, then sends a release,
        /// passing Time.time as the second argument.
        /// </summary>
        public IEnumerator SimulateAnAutoFireShot()
        {
            Controller.ShootTrigger(true, Time.time);
            yield return new WaitForEndOfFrame();
            Controller.ShootTrigger(false, Time.time);
        }
    }
}
