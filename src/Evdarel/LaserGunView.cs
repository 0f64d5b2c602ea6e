/*
 * Drives a laser weapon: while the trigger is held and the controller reports no cooldown, each
 * ShootTrigger call casts a ray forward, draws a two-point line to the nearest valid hit or to
 * full range, moves a particle shower onto the hit point and applies damage scaled by frame time.
 * Releasing the trigger zeroes the owner's controller vibration and shuts off the line, audio and
 * particles through stopLaser. The drawing and drawingParticle flags let each visual be switched
 * on or off once rather than on every call. FixedUpdate adds light rumble while the beam is drawn,
 * and InstantiateShot performs the same hit selection and damage with no visuals.
 */
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    public class LaserGunView : WeaponView<LaserGunModel, LaserGunController>
    {
        /// <summary>
        /// Shared by startLaser and InstantiateShot; when no hit qualifies it holds a default
        /// RaycastHit whose collider is null.
        /// </summary>
        private RaycastHit myHit;
        /// <summary>
        /// Set only when a press starts the beam and cleared only in stopLaser; it gates the
        /// one-time enabling, the release handling and the rumble in FixedUpdate.
        /// </summary>
        private bool drawing;
        /// <summary>
        /// true when particle showr is enabled
        /// </summary>
        private bool drawingParticle;

        public LaserGunView() : base()
        {
        }

        /// <summary>
        /// gets called when the state in the game state has changed
        /// </summary>
        /// <param name="sender">GameView</param>
        /// <param name="e">e.Value contains the current game state</param>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // The beam is shut off before the base class handles the state change.
            if (e.Value == GameModel.State.LEVEL_RISE)
            {
                StopLaser();
            }
            base.OnGameStateChanged(sender, e);
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier, bool forceShooting = false)
        {
            // Losing the ability to shoot stops an active beam even while the trigger stays held,
            // unless forceShooting is set.
            if (!CanShoot && !forceShooting)
            {
                StopLaser();
                return;
            }

            // While paused the beam is left exactly as it was, neither advanced nor stopped.
            if (GameView.Instance.Paused)
            {
                return;
            }


            if (isPressed)
            {
                // While on cooldown the beam is stopped on every call and deals no damage, so the
                // beam below restarts only once the cooldown has passed.
                if (!Controller.HasNoCooldown(Time.time))
                {
                    StopLaser();
                    return;
                }

                // Line renderer and audio are enabled only on the first call of a press.
                if (!drawing)
                {
                    drawing = true;
                    Model.lineR.enabled = true;

                    //Start audio
                    PlayAudioActionObject(true);
                }
                
                // Runs on every call while held, so the beam is re-aimed and deals damage each
                // time.
                startLaser(damageAmplifier);
            }
            else
            {
                // A release with no active beam does nothing.
                if (drawing)
                {
                    if (owner is PlayerView)
                    {
                        PlayerView p = owner as PlayerView;
                        p.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON);
                    }
                    // For a coop owner, vibration is zeroed on the controller of the player
                    // holding this weapon, or through the owner itself when none is found.
                    if (owner is PlayerCoopView)
                    {
                        PlayerCoopView p = owner as PlayerCoopView;
                        CoopPlayer coopPlayer = getCoopPlayerOnWeapon();
                        if (coopPlayer != null)
                        {
                            p.Vibrate(0f, 0f, RumbleTypeEnum.BOTH, coopPlayer.Controller);
                        }
                        if (coopPlayer != null)
                        {
                            p.Vibrate(0f, 0f, RumbleTypeEnum.WEAPON, coopPlayer.Controller);
                            coopPlayer.Controller.StopVibration();
                        }
                        else
                        {
                            p.Vibrate(0f, 0f, 0f, RumbleTypeEnum.WEAPON);
                            p.StopVibration();
                        }
                    }

                    stopLaser();
                }
            }

        }

        /// <summary>
        /// Unity calls this each physics step; the base step runs before the rumble below.
        /// </summary>
        private void FixedUpdate()
        {
            base.OnFixedUpdate();

            // Rumble of 0.1 is reapplied each step while the beam is drawn; the release path in
            // ShootTrigger sets it back to zero.
            if (CanShoot && drawing)
            {
                if (owner is PlayerView)
                {
                    PlayerView p = owner as PlayerView;
                    p.Vibrate(0.1f, 0.1f, RumbleTypeEnum.WEAPON);
                }
                if (owner is PlayerCoopView)
                {
                    PlayerCoopView p = owner as PlayerCoopView;
                    CoopPlayer coopPlayer = getCoopPlayerOnWeapon();
                    if (coopPlayer != null)
                    {
                        p.Vibrate(0.1f, 0.1f, RumbleTypeEnum.BOTH, coopPlayer.Controller);
                    }
                    if (coopPlayer != null)
                    {
                        p.Vibrate(0.1f, 0.1f, RumbleTypeEnum.WEAPON, coopPlayer.Controller);
                    }
                    else
                    {
                        // With no coop player found, the third argument is half of Time.deltaTime.
                        p.Vibrate(0.1f, 0.1f, Time.deltaTime / 2f, RumbleTypeEnum.WEAPON);
                    }
                }
            }

            
        }

        /// <summary>
        /// start the lasers laser, fire the laser with set attributes.
        /// </summary>
        private void startLaser(float damageAmplifier)
        {
            // One point at the muzzle and one at the beam's end.
            Model.lineR.positionCount = 2;

            Model.lineR.SetPosition(0, transform.position);

            // Only layers in this mask can stop or receive the beam.
            LayerMask collisionLayers = GameModeSettings.Current.AIPathFindingRaycastMask;

            myHit = new RaycastHit();

            // RaycastAll returns hits in no set order, so they are sorted by distance and the
            // nearest one that is not tagged Detachable or Pickup and is not the owner's own
            // transform is taken.
            myHit = Physics.RaycastAll(transform.position, transform.forward, Model.laserRange, collisionLayers).OrderBy(h => h.distance).ToArray().FirstOrDefault(h => !h.collider.CompareTag("Detachable") && !h.collider.CompareTag("Pickup") && h.transform != owner.myTransform);

            // A null collider converts to false, which is the no-hit case.
            if (myHit.collider)
            {
                Model.lineR.SetPosition(1, myHit.point);

                // Particles are activated once per contact, not on every call.
                if (!drawingParticle)
                {
                    Model.particleShower.gameObject.SetActive(true);
                    drawingParticle = true;
                }
                
                Model.particleShower.transform.position = myHit.point;
                
                
                // Hits with these tags deal damage through an ISkyActorView.
                if (myHit.collider.gameObject.tag == "SmallFish" || myHit.collider.gameObject.tag == "Player"
                    || myHit.collider.gameObject.tag == "Detachable" || myHit.collider.gameObject.tag == "Enemy"
                    || myHit.collider.gameObject.tag == "Fisher" || myHit.collider.gameObject.tag == "FortuneHunter")
                {
                    // The parent chain is searched first, then the children.
                    ISkyActorView controller = myHit.collider.GetComponentInParent<ISkyActorView>() ?? myHit.collider.GetComponentInChildren<ISkyActorView>();          
                    // The owner never damages itself.
                    if (controller != null && controller != owner)
                    {
                        // Damage per call is laserDamage × amplifier × timeScale × deltaTime; for
                        // example 50 × 1 × 1 × 0.02 = 1.
                        controller.GotAttackedBy(owner, Model.laserDamage * damageAmplifier * Time.timeScale * Time.deltaTime);
                        return;
                    }
                }
                else if (myHit.collider.gameObject.tag == "GasTank") { //nothing
                }
                else
                {
                    // Any other collider is damaged only if it carries a SnakeFollowSegment.
                    if(myHit.collider.gameObject.GetComponent<SnakeFollowSegment>() != null)
                    {
                        myHit.collider.gameObject.GetComponent<SnakeFollowSegment>().TakeDamage(Model.laserDamage * damageAmplifier * Time.timeScale * Time.deltaTime);
                    }
                }
            }
            else
            {
                // On a miss the beam runs its full range along forward.
                Model.lineR.SetPosition(1, transform.position + transform.forward * Model.laserRange);

                // Particles are hidden once when contact is lost.
                if (drawingParticle)
                {
                    Model.particleShower.gameObject.SetActive(false);
                    drawingParticle = false;
                }
            }
        }

        /// <summary>
        /// stop the laser if currently drawing
        /// </summary>
        private void stopLaser()
        {
            // Clearing both flags makes the next press enable the line, audio and particles again.
            drawing = false;

            //Stop audio
            StopAudioActionObject();

            Model.lineR.enabled = false;

            Model.particleShower.gameObject.SetActive(false);
            drawingParticle = false;
        }

        /// <summary>
        /// Public entry point for stopping the beam, also used by OnGameStateChanged and
        /// ShootTrigger.
        /// </summary>
        public void StopLaser()
        {
            stopLaser();
        }

        /// <summary>
        /// Single-shot variant: the same hit selection and damage, without line, particles or
        /// audio; it checks the PAUSE game state rather than the Paused flag.
        /// </summary>
        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1)
        {
            if (GameView.Instance.CurrentState == GameModel.State.PAUSE || !CanShoot)
            {
                return;
            }

            LayerMask collisionLayers = GameModeSettings.Current.AIPathFindingRaycastMask;

            myHit = new RaycastHit();

            // Same nearest-valid-hit selection as startLaser.
            myHit = Physics.RaycastAll(transform.position, transform.forward, Model.laserRange, collisionLayers).OrderBy(h => h.distance).ToArray().FirstOrDefault(h => !h.collider.CompareTag("Detachable") && !h.collider.CompareTag("Pickup") && h.transform != owner.myTransform);

            if (myHit.collider)
            {
                if (myHit.collider.gameObject.tag == "SmallFish" || myHit.collider.gameObject.tag == "Player"
                    || myHit.collider.gameObject.tag == "Detachable" || myHit.collider.gameObject.tag == "Enemy"
                    || myHit.collider.gameObject.tag == "Fisher" || myHit.collider.gameObject.tag == "FortuneHunter")
                {
                    ISkyActorView controller = myHit.collider.GetComponentInParent<ISkyActorView>() ?? myHit.collider.GetComponentInChildren<ISkyActorView>();
                    if (controller != null && controller != owner)
                    {
                        // Same formula as startLaser; with the default amplifier of 1, only
                        // laserDamage, timeScale and deltaTime set the amount.
                        controller.GotAttackedBy(owner, Model.laserDamage * damageAmplifier * Time.timeScale * Time.deltaTime);
                        return;
                    }
                }
                else if (myHit.collider.gameObject.tag == "GasTank") { //nothing
                    }
                else
                {
                    // Non-actor colliders are damaged only when they carry a SnakeFollowSegment.
                    if (myHit.collider.gameObject.GetComponent<SnakeFollowSegment>() != null)
                    {
                        myHit.collider.gameObject.GetComponent<SnakeFollowSegment>().TakeDamage(Model.laserDamage * damageAmplifier * Time.timeScale * Time.deltaTime);
                    }
                }
            }
        }
    }
}
