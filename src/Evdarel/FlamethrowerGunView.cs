/*
 * Continuous-fire flamethrower view. Each pressed trigger call keeps the beam on and sphere-casts
 * forward, damaging every hit with a distance-based rate and raising burn rates on burnable
 * targets. A release, or input when shooting is not allowed, turns the beam off. The LEVEL_RISE
 * and PAUSE states also switch the beam off.
 */
using System;
using UnityEngine;

using Evdarel;
using Evdarel.MicroMissions;

namespace Evdarel
{
    /// <summary>
    /// View class for Flamethrower Gun
    /// </summary>
    public class FlamethrowerGunView : WeaponView<FlamethrowerGunModel, FlamethrowerGunController>
    {
        public ParticleSystem beamParticleEffect;

        public override void Awake()
        {
            base.Awake();
            // this class mainly reacts to events while shooting
            RegisterGameState();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // disable particle effects after stopped, to prevent lighting on ground
            if (e.Value == GameModel.State.LEVEL_RISE || e.Value == GameModel.State.PAUSE)
            {
                if (Controller.IsPEEnabled)
                {
                    Controller.ToggleBeam(false, beamParticleEffect);
                }
            }
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1.0f, bool forceShooting = false)
        {
            if (!isPressed || (!CanShoot && !forceShooting))
            {
                Controller.ToggleBeam(false, beamParticleEffect);
            }
            else
            {
                Controller.ToggleBeam(true, beamParticleEffect);

                RaycastHit[] hitsBroad;
                // rate starts at the caller's amplifier and is not reset between hits, so a hit
                // beyond every threshold keeps the previous hit's rate.
                float rate = damageAmplifier;

                // No layer mask is given, so every layer is included.
                hitsBroad = Physics.SphereCastAll(transform.position, Model.raycastRadius, transform.forward, Model.raycastLength);
                foreach (var hit in hitsBroad)
                {
                   

                    float distance = Vector3.Distance(transform.position, hit.point);
                    
                    // The first threshold the distance fits into sets the rate. With thresholds
                    // [2,5,10], maxAmplifier 3 and distance 4, i is 1 and the rate is 1.5.
                    for (int i = 0; i < Model.distanceDamageAmplifiers.Length; i++)
                    {
                        if (distance <= Model.distanceDamageAmplifiers[i])
                        {
                            rate = Model.maxAmplifier / (i + 1);
                            break;
                        }
                    }

                    Controller.DoDamage(hit, owner, rate);

                    var microMission = hit.collider.gameObject.GetComponent<HiddenEntranceMicroMission>();
                    if (microMission != null)
                    {
                        // Hidden entrances only take burn progress when their type is BURNABLE.
                        var type = microMission.EntranceType;
                        // Only burnable hidden entrances burn.
                        if (type == HiddenEntranceMicroMission.EntranceTypeEnum.BURNABLE)
                        {
                            microMission.IncreaseBurnRate();
                        }
                    }

                    var burnable = hit.collider.gameObject.GetComponent<Burnable>();
                    if (burnable != null)
                    {
                        burnable.IncreaseBurnRate(owner);
                    }
                }
            }
        }
    }
}
