/*
 * Implements a charge-and-release lock-on weapon. While the trigger is held, SelectTargets sweeps
 * a sphere forward, puts new actors into a charging list with a marker, and moves each one to the
 * locked list once its lock time runs out. Releasing the trigger clears the charging targets and,
 * if any locks exist, drives the base trigger for one frame. InstantiateShot removes the lock
 * markers and starts ShootSalve, which snapshots the locked list and fires homing shots at each
 * target in turn. isShootingBurst blocks new selection until the salvo ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class LockGunView : WeaponView<LockGunModel, LockGunController>
    {
        /// <summary>
        /// Targets whose lock countdown has finished. These are what a salvo fires at, and the same
        /// transform can appear more than once.
        /// </summary>
        private List<LockTarget> lockedTargets = new List<LockTarget>();

        /// <summary>
        /// Targets still charging. Each one counts down its own lock time and owns a marker object.
        /// </summary>
        private List<LockTarget> currLockTargets = new List<LockTarget>();

        public Animator selectorAnim;

        /// <summary>
        /// True while ShootSalve is running. SelectTargets returns at once while it is set.
        /// </summary>
        private bool isShootingBurst;

        private Coroutine _fireShotCoroutine;

        private bool isSelecting;

        private class LockTarget
        {
            public Transform target;
            public GameObject lockAnim;

            /// <summary>
            /// Seconds left before this target counts as locked. It starts at lockTime.
            /// </summary>
            private float remainingTime;

            public LockTarget(float timeNeeded)
            {
                remainingTime = timeNeeded;
            }

            public float subtractDeltaTime()
            {
                // Decrements and returns the new value, so the caller can test for expiry in the
                // same step.
                return (remainingTime -= Time.deltaTime);
            }
        }

        public LockGunView() : base()
        {
        }

        public override void Awake()
        {
            lockedTargets = new List<LockTarget>();
            base.Awake();
        }

        void OnDisable()
        {
            UnregisterGameState();
            UnregisterBeforeGameState();
        }

        void OnEnable()
        {
            RegisterGameState();
            RegisterBeforeGameState();
        }

        public override void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e)
        {
            // Returns the selector animation to idle before any state change takes effect.
            selectorAnim.Play("Idle");
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            isSelecting = false;
            isShootingBurst = false;
            // Cancels a pending one-frame trigger simulation and clears both flags when the game
            // state changes.
            if (_fireShotCoroutine != null)
            {
                StopCoroutine(_fireShotCoroutine);
            }
        }

        private void SelectTargets()
        {
            // No new locking while a salvo is firing.
            if (isShootingBurst)
            {
                return;
            }

            //delock all targets outside delockdistance
            foreach (LockTarget target in lockedTargets.ToArray())
            {
                // A destroyed target loses its marker and its entry, and this return ends the
                // whole call. The rest of the cleanup and selection happen on the next call.
                if (target.target == null)
                {
                    GameObject.Destroy(target.lockAnim);
                    lockedTargets.Remove(target);
                    return;
                }

                // A lock is lost once the target gets farther than maxDistanceBeforeDelock from
                // the gun.
                if (Vector3.Distance(transform.position, target.target.position) > Model.maxDistanceBeforeDelock)
                {
                    GameObject.Destroy(target.lockAnim);
                    lockedTargets.Remove(target);
                }
            }

            //delock all currentTargets that are outside of angle or inside lockedtargets
            foreach (LockTarget target in currLockTargets.ToArray())
            {
                if (target.target != null)
                {
                    // Compares the gun's rotation with the rotation that would face the target.
                    // Targets that drift beyond maxAngle stop charging.
                    float angle = Quaternion.Angle(
                        transform.rotation,
                        Quaternion.LookRotation((target.target.position - transform.position), Vector3.up)
                        );
                    if (angle > Model.maxAngle)
                    {
                        GameObject.Destroy(target.lockAnim);
                        currLockTargets.Remove(target);
                    }                    
                    else if (target.subtractDeltaTime() <= 0f)
                    {
                        lockedTargets.Add(target);
                        currLockTargets.Remove(target);
                    }
                }
                else
                {
                    GameObject.Destroy(target.lockAnim);
                    currLockTargets.Remove(target);
                }
            }

            //check if there is space for new targets 
            if (currLockTargets.Count + lockedTargets.Count >= Model.maxLockTargets)
            {
                return;
            }

            // Finds candidate targets along a sphere of raycastRadius swept raycastLength forward.
            // No layer mask is applied.
            RaycastHit[] newTargets = Physics.SphereCastAll(transform.position, Model.raycastRadius, transform.forward, Model.raycastLength);

            if (newTargets.Length > 0)
            {

                // Sorts nearest first by each hit transform's position rather than by the hit
                // point, so closer actors take the free slots first.
                Array.Sort(newTargets, delegate (RaycastHit h1, RaycastHit h2)
                {
                    float d1 = Vector3.Distance(transform.position, h1.transform.position);
                    float d2 = Vector3.Distance(transform.position, h2.transform.position);
                    return d1.CompareTo(d2);
                });

                bool noNew = true; //are all new targets already in charging?
                List<LockTarget> inProgTargets = new List<LockTarget>(); //our in progress targets

                foreach (RaycastHit target in newTargets)
                {
		    // Only colliders that carry ISkyActorView directly count. Parents and children are not
		    // searched here.
		    ISkyActorView controller = target.collider.GetComponent<ISkyActorView>();          
                    if (controller == null || controller == owner)
                    {
                        continue;
                    }

                    bool isOurOne = false;
                    List<LockTarget> listsCombined = new List<LockTarget>(lockedTargets.Count + currLockTargets.Count);
                    listsCombined.AddRange(lockedTargets);
                    listsCombined.AddRange(currLockTargets);
                    foreach (LockTarget lt in listsCombined)
                    {
                        // Identity is matched by GameObject instance ID against both lists. Known
                        // targets that are already locked are remembered in inProgTargets.
                        if (lt.target.transform.gameObject.GetInstanceID() == target.transform.gameObject.GetInstanceID())
                        {
                            if (lockedTargets.Exists(x => x.target.gameObject.GetInstanceID() == lt.target.gameObject.GetInstanceID()))
                            {
                                inProgTargets.Add(lt);
                            }
                            isOurOne = true;
                            break;
                        }
                    }

                    if (isOurOne)
                    {
                        continue;
                    }
                    else
                    {
                        noNew = false;
                        // Each unseen actor starts charging immediately. Selection stops as soon
                        // as the budget is full.
                        AddCurrTarget(target.transform);

                        if (currLockTargets.Count + lockedTargets.Count >= Model.maxLockTargets)
                        {
                            break;
                        }
                    }
                }

                //are all new targets already charging and we are full, then stop lockon sequence
                if (!noNew)
                {
                    // Any new target found this call ends the pass. Re-arming locked targets only
                    // happens when every hit was already known.
                    return;
                }

                foreach (LockTarget lt in inProgTargets)
                {
                    // add already lockedtargets which are still inside, but angle changed
                    if (!currLockTargets.Exists(x => x.target.gameObject.GetInstanceID() == lt.target.gameObject.GetInstanceID()))
                    {
                        AddCurrTarget(lt.target);
                    }

                    if (currLockTargets.Count + lockedTargets.Count >= Model.maxLockTargets)
                    {
                        break;
                    }
                }
            }
        }

        private void AddCurrTarget(Transform parent)
        {
            // The marker is parented to the target so it follows it. It is offset randomly on
            // local x and z using the controller's range.
            LockTarget l = new LockTarget(Model.lockTime)
            {
                target = parent,
                lockAnim = GameObject.Instantiate(Model.lockAnim, parent),
            };
            Vector3 vector = new Vector3(Controller.randomRange(), 0f, Controller.randomRange());
            l.lockAnim.transform.localPosition = vector;

            currLockTargets.Add(l);
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1f, bool forceShooting = false)
        {
            if (!CanShoot && !forceShooting)
            {
                return;
            }

            if (isPressed)
            {
                // Selection runs on every held call, so lock countdowns advance with each call.
                SelectTargets();

                if (!isSelecting)
                {
                    isSelecting = true;
                    // The selector animation plays forward only once per hold. isSelecting guards
                    // it.
                    selectorAnim.Play("Forward");
                }
            }

            else
            {
                //remove targeting visual
                foreach (LockTarget target in currLockTargets)
                {
                    if (target.lockAnim != null)
                    {
                        GameObject.Destroy(target.lockAnim);
                    }
                }
                currLockTargets.Clear();

                if (isSelecting)
                {
                    isSelecting = false;
                    selectorAnim.Play("Backwards");
                }

                //no lock targets, dont shoot
                if (lockedTargets.Count == 0)
                {
                    return;
                }

                // The stored handle lets a game-state change cancel this coroutine.
                _fireShotCoroutine = StartCoroutine(SimulateAnAutoFireShot());
            }
        }

        public IEnumerator SimulateAnAutoFireShot()
        {
            // Presses the base trigger, then releases it one frame later, so the base class sees a
            // short tap.
            base.ShootTrigger(true, 1f, false);
            yield return new WaitForEndOfFrame();
            base.ShootTrigger(false, 1f, false);
            _fireShotCoroutine = null;
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            if (lockedTargets == null || lockedTargets.Count == 0)
            {
                return;
            }

            //remove remaining red locked on targeting visual
            foreach (LockTarget target in lockedTargets)
            {
                // Locked markers are removed before the salvo starts. The salvo itself works from
                // a copy of the target list.
                GameObject.Destroy(target.lockAnim);
            }

            StartCoroutine(ShootSalve(rot, damageAmplifier));
        }

        public IEnumerator ShootSalve(Quaternion rot, float damageAmplifier = 1f)
        {
            isShootingBurst = true;

            // Snapshots the locks and replaces the list, so locks gained during the salvo go into
            // a fresh list for the next release.
            LockTarget[] localTargets = lockedTargets.ToArray();
            lockedTargets = new List<LockTarget>(); 

            foreach (LockTarget unit in localTargets)
            {
                for (int i = 0; i < Model.shotsPerSalve; i++)
                {
                    // Shots are held back, not skipped, while the game is outside the LEVEL state.
                    while (GameView.Instance.CurrentState != GameModel.State.LEVEL)
                    {
                        yield return null;
                    }

                    if (unit.target == null)
                    {
                        // A destroyed target skips the remaining shots without waiting between
                        // them.
                        continue;
                    }

                    // Each shot is aimed straight at the target's current position.
                    Quaternion newRot = Quaternion.LookRotation((unit.target.position - transform.position), Vector3.up);

                    base.InstantiateShot(newRot, damageAmplifier);

                    // Hands the target to the shot that was just spawned so it can home in. Total
                    // salvo time is roughly targets × shotsPerSalve × interval, for example 3 × 2
                    // × 0.1 = 0.6 s.
                    lastShot.GetComponent<LockShotView>().target = unit.target;

                    yield return new WaitForSeconds(Model.interval);
                }
            }

            isShootingBurst = false;
        }
    }
}
