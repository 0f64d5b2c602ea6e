/*
 * Drives the fisher plane. ProcessPersonaAction picks the nearest fish through the controller,
 * chases it and fires the harpoon. OnFixedUpdate reels a hooked fish in and hands it over once the
 * rope is short. Both methods share _currentTraget and the harpoon found in Start. Each
 * IncreaseFishCount call adds a catch, and reaching MaxFishCatchCount or running low on health
 * sends the plane into a dive, which first releases any rope.
 */
using UnityEngine;
using Evdarel.Interfaces;
using Evdarel.Items;
using Evdarel.AI.Personas;
using Actors.AI;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using Evdarel.Helpers;

namespace Evdarel
{
    public class FisherAIView : DropLootAIView<FisherAIModel, FisherAIController>{

        #region AIImplementation
        public override void Awake()
        {
            base.Awake();

            this.gameObject.tag = "Fisher";

            RegisterFixedUpdate();

            // On low health the fisher dives away, unless it is hooked itself.
            Model.OnHealthIsLow += delegate {
                if (!this.IsHooked) GoDive(base.Model.DiveTransitionDuration, Model.DeleteAfterDive);
            };
        }

        public override void Start()
        {
            base.Start();
            // The harpoon field is set after base.Start and stays null if no child has a
            // HarpoonGunView. Each use of the field checks for null.
            harpoon = GetComponentInChildren<HarpoonGunView>();
        }

        /// <summary>
        /// Each counted fish adds the base MONEY loot entry and one catch. At MaxFishCatchCount (5
        /// by default) the fisher dives.
        /// </summary>
        public override void IncreaseFishCount()
        {
            base.IncreaseFishCount();
            Model.FishCatchCount++;

            if (Model.FishCatchCount >= Model.MaxFishCatchCount)
            {
                GoDive(Model.DiveTransitionDuration, Model.DeleteAfterDive);
            }
        }

        /// <summary>
        /// Called before diving. It finds the harpoon among Weapons, drops the rope unless
        /// RefreshedCanDrag is set, and makes a still-hooked body's Rigidbody non-kinematic again.
        /// </summary>
        void checkHarpoonHook()
        {
            HarpoonGunView harpoon = Weapons.Find(w => w is HarpoonGunView) as HarpoonGunView;
            if (!harpoon.RefreshedCanDrag)
            {
                harpoon.DetachRope();
            }

            if (harpoon.Hooked != null)
            {
                harpoon.Hooked.GetComponent<Rigidbody>().isKinematic = false;
            }
        }

        public override void OnFixedUpdate()
        {
            base.OnFixedUpdate();

            // Reeling only runs while the rope is attached to something.
            if (harpoon != null && harpoon.HasARope && harpoon.Hooked != null)
            {
                ISkyActorView fish = harpoon.Hooked.GetComponentInParent<ISkyActorView>();
                //if we attached something wrong detach
                if (fish == null || !SkyActorModel.IsAFish(fish.ActorType))
                {
                    harpoon.DetachRope();
                    return;
                }
                else
                {
                    // shorten the rope every frame
                    harpoon.HarpoonRope.ShortenRope(Model.RopeShortenSpeed, 1f);

                    // Once the rope is within RopeCollectDistance (8 by default), the fish is
                    // unhooked and passed to CollisionWithActor with this plane as the collector.
                    if (harpoon.HarpoonRope.CurrentDistance <= Model.RopeCollectDistance)
                    {
                        // fish is collected
                        FishAIView fishView = harpoon.Hooked.GetComponentInParent<FishAIView>();
                        harpoon.DetachRope();

                        if (fishView != null)
                        {
                            fishView.SetHooked(false);
                            fishView.GetComponent<FishAIView>().CollisionWithActor(this);
                        }

                        // clear the enemy queue - in particular, the next target-fish is removed
                        CurrentPersona.EnemyQueue.Clear();
                        // With the target cleared, the next ProcessPersonaAction scans again for
                        // the nearest fish.
                        _currentTraget = null;
                    }
                }
            }


            // Remove rope if hooked something wrong
            if (harpoon != null && harpoon.HasARope && harpoon.Hooked != null)
            {
                if (harpoon.Hooked.GetComponentInParent<ISkyActorView>() == null)
                {
                    harpoon.DetachRope();
                }
            }

        }

        /// <summary>
        /// Any rope is handled and the state is set to DIVING before the base dive starts.
        /// </summary>
        public override void GoDive(float duration, bool destroy = true)
        {

            checkHarpoonHook();

            base.Model.state = FisherAIModel.FisherStates.DIVING;
            base.GoDive(duration, destroy);
        }

        /// <summary>
        /// GetComponent yields null if the target has no ISkyActorView, and that null is what the
        /// persona receives.
        /// </summary>
        void SpottedTarget()
        {
            CurrentPersona.ScoutedAnEnemy(_currentTraget.GetComponent<ISkyActorView>());
        }

        HarpoonGunView harpoon;
        /// <summary>
        /// While no rope is out, the plane flies to the fish and fires. With a rope out, or with no
        /// harpoon at all, it heads away from the fish instead.
        /// </summary>
        void HandleTarget()
        {
            if (harpoon != null && !harpoon.HasARope)
            {
                StartPathfinding(new VecOrTrans(_currentTraget), Model.standardRepathRate);
                AttackTarget();
            }
            else
            {
                // The goal lies 20 units from the plane, directly away from the target. For
                // example, a plane at the origin with a fish at (10, 0, 0) heads for (-20, 0, 0).
                StartPathfinding(new VecOrTrans(((base.transform.position - _currentTraget.position).normalized * 20f) + base.transform.position), Model.standardRepathRate);
            }
        }

        public override void AttackTarget()
        {
            // Inactive planes neither aim nor fire.
            if (!Model.IsReallyActive)
                return;

            // Its one weapon, the harpoon, is aimed at the target fish and pressed anew, so one
            // shot goes out per cooldown.
            foreach (var wpn in Weapons)
            {
                wpn.Rotate(Quaternion.LookRotation(_currentTraget.position - wpn.Transform.position, Vector3.up));
                wpn.ShootTrigger(false, 1f);
                wpn.ShootTrigger(true, 1f);
            }
        }

        #endregion

        /// <summary>
        /// Runs on each persona tick. A dived fisher stops pathing and a fleeing one uses the base
        /// behaviour. Otherwise it works its current fish, or scans for a new one and falls back to
        /// the base behaviour when none is in range.
        /// </summary>
        public override void ProcessPersonaAction()
        {
            if (Dived)
            {
                StopPathfinding();
            }
            else if (Model.currentPersonaMovement != Persona.PersonaMoveActions.FLEEING)
            {
                if (_currentTraget != null)
                {
                    HandleTarget();
                }
                else
                {
                    int fishCount;
                    Transform fish = Controller.FigureOutNearestFish(transform, out fishCount);

                    // fishCount, not the returned transform, tells whether a fish was found,
                    // because the scan returns the plane's own transform when it finds nothing.
                    if (fishCount == 0)
                    {
                        base.ProcessPersonaAction();
                        return;
                    }

                    // The fish is only chosen and reported on this tick; the chase starts on the
                    // next tick through HandleTarget.
                    _currentTraget = fish;
                    SpottedTarget();

                }
            }
            else
            {
                base.ProcessPersonaAction();
            }
        }

        /// <summary>
        /// Current fish target. The scan in ProcessPersonaAction sets it, and collecting a fish
        /// clears it.
        /// </summary>
        private Transform _currentTraget;
    }
}
