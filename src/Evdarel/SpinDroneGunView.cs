/*
 * Spawns drones that orbit the weapon's Transform position and launches them when the trigger is
 * released. While running, the fixed update pulls a drone from the object pool every spawntime
 * seconds until nrOfSlots drones are tracked. It also moves each live drone to an evenly spaced
 * point on a ring that turns with time. The game state sets the running flag, which is true only
 * in LEVEL. On release, the tracked drones are either fired one at a time along the weapon's
 * facing or all pushed outward from their positions, and the list is emptied.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    public class SpinDroneGunView : WeaponView<SpinDroneGunModel, SpinDroneGunController>
    {
        /// <summary>
        /// Gates both spawning and orbit movement.
        /// </summary>
        private bool running = false;
        /// <summary>
        /// Seconds since the last spawn interval elapsed.
        /// </summary>
        private float timer = 0f;
        private List<Transform> spawnedDrones;
        /// <summary>
        /// Centre of the ring. It is refreshed on every running fixed step, and zero means it has
        /// not been captured yet.
        /// </summary>
        private Vector3 posOffset = Vector3.zero;
        private float oldTime = 0.0f;

        //Unityfunctions

        public override void Awake()
        {
            timer = 0f;
            RegisterFixedUpdate();
            RegisterGameState();
            spawnedDrones = new List<Transform>();
            base.Awake();
        }

        /// <summary>
        /// The transition states and CUSTOMISATION stop the orbit, and so does PAUSE. Only LEVEL
        /// starts it. Any other state leaves the running flag unchanged.
        /// </summary>
        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            var state = e.Value;
            switch (state)
            {
                case GameModel.State.LEVEL_RISE:
                case GameModel.State.DIVE:
                case GameModel.State.RETURN_HOME:
                case GameModel.State.CRASH_HOME:
                case GameModel.State.CUSTOMISATION:
                    hideDrones();
                    running = false;
                    break;

                case GameModel.State.PAUSE:
                    showDrones();
                    running = false;
                    break;

                case GameModel.State.LEVEL:
                    showDrones();
                    running = true;
                    break;
            }
        }

        private void hideDrones()
        {
            setDroneVisibility(false);
        }

        private void showDrones()
        {
            setDroneVisibility(true);
        }

        private void setDroneVisibility(bool show)
        {
        }

        public override void OnFixedUpdate()
        {
            if (running)
            {
                posOffset = Transform.position;

                timer += Time.fixedDeltaTime;
                // The timer resets each interval even when the ring is full, so a freed slot is
                // refilled at the next interval boundary, not at once.
                if (timer >= Model.spawntime)
                {
                    timer = 0;
                    if (spawnedDrones.Count < Model.nrOfSlots)
                    {
                        InstantiateShot(transform.rotation);
                    }
                }

                // For ring slot i, this finds the i-th non-null drone and places it there.
                // Destroyed entries are skipped, but the slot spacing still uses the full list
                // count, nulls included.
                for (int i = 0; i < spawnedDrones.Count; i++)
                {
                    int targetID = 0;
                    for (int j = 0; j < spawnedDrones.Count; j++)
                    {
                        if (spawnedDrones[j] != null)
                        {
                            if (targetID == i)
                            {
                                Vector3 targetPosition = GetTargetPosition(i + 1, spawnedDrones.Count, Model.ringRadius, Model.angleSpeed);
                                spawnedDrones[j].position = posOffset + targetPosition;
                                break;
                            }
                            targetID++;
                        }
                    }
                }
            }

        }

        public override void OnDestroy()
        {
            // Remaining drones are deactivated, not destroyed.
            foreach (Transform item in spawnedDrones)
            {
                if (item != null)
                {
                    item.gameObject.SetActive(false);
                }
            }
            base.OnDestroy();
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            // If the ring centre has not been captured yet, the current Transform position is used
            // so the first drone appears at the weapon.
            if (posOffset == Vector3.zero)
            {
                posOffset = Transform.position;
            }
            Transform newShot = GameView.Instance.GetObjectFromPool(shotPrefab.gameObject, posOffset, rot).transform;

            if (newShot != null)
            {
                var shotView = newShot.GetComponent<IShotView>();
                if (shotView != null)
                {
                    shotView.SetOwner(owner);

                    if (damageAmplifier != 1f)
                    {
                        shotView.AddAmplifier(damageAmplifier);
                    }

                    PlayAudioActionObject(false);

                    // Only a drone with an IShotView joins the orbit list. Any other spawned
                    // object is logged and left untracked.
                    spawnedDrones.Add(newShot);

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
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier, bool forceShooting = false)
        {
            if (!CanShoot && !forceShooting)
                return;

            // Drones launch on release, not on press; a press does nothing here.
            if (!isPressed && spawnedDrones.Count > 0)
            {
                if (Model.isSingleBullet)
                {
                    // Walking backwards means RemoveAt inside LaunchADrone never shifts an index
                    // that is still to be visited.
                    for (int i = spawnedDrones.Count - 1; i >= 0; i--)
                    {
                        LaunchADrone(i);
                    }
                }
                else
                {
                    LaunchAllDrones();
                }
            }
        }

        //Functions

        // Calculate the target position of a drone
        Vector3 GetTargetPosition(int droneNr, int droneAmmount, float flyRadius, float newAngleSpeed)
        {
            // gap is the drone's fraction of the ring; drone 1 of 4 gives 0.25, which is a quarter
            // turn (PI/2 radians).
            float gap = (droneNr * 1.0f) / droneAmmount;
            float currAngle = gap * Mathf.PI * 2;

            // Adding angleSpeed times Time.time turns the whole ring together while keeping the
            // spacing.
            float x = Mathf.Sin(currAngle + newAngleSpeed * Time.time) * flyRadius;
            float z = Mathf.Cos(currAngle + newAngleSpeed * Time.time) * flyRadius;

            // The offset lies in the XZ plane, so the drones stay level with the centre.
            Vector3 pos = new Vector3(x, 0, z);
            return pos;
        }

        //Launch a drone in the weapon's direction
        private void LaunchADrone(int dronePosition)
        {
            // The drone is aimed along the weapon's facing, set off through its LateLaunchShotView
            // and dropped from tracking. Only a PlayerView owner gets the rumble.
            spawnedDrones[dronePosition].rotation = transform.rotation;
            spawnedDrones[dronePosition].GetComponent<LateLaunchShotView>().SetActive();

            spawnedDrones.RemoveAt(dronePosition);
            if (owner is PlayerView)
            {
                var pView = owner as PlayerView;
                pView.Vibrate(0.1f, 0.1f, 0.1f, RumbleTypeEnum.WEAPON);
            }
        }

        //Launch all drones outward from their position
        private void LaunchAllDrones()
        {
            // The loop works on a copy so that the original list can be cleared afterwards. Each
            // non-null drone faces away from the weapon along its radius, so the ring bursts
            // outward.
            List<Transform> toIter = new List<Transform>(spawnedDrones);
            for (int i = 0; i < toIter.Count; i++)
            {
                if (toIter[i] != null)
                {
                    toIter[i].rotation = Quaternion.LookRotation(toIter[i].position - transform.position);
                    toIter[i].GetComponent<LateLaunchShotView>().SetActive();
                }
            }
            spawnedDrones.Clear();
            toIter.Clear();
        }
    }
}
