/*
 * Turns one player's stick and two buttons into harpoon gun commands. The stick rotates the gun,
 * and the station visual copies that rotation so the crosshair follows the aim. One button passes
 * its press and release straight to the gun's shoot trigger; the other holds a reel-in flag that
 * Update reads every frame to shorten the rope. Awake subscribes to the gun's attach and detach
 * events and OnDestroy removes them. The attach handler picks how far the rope may be reeled in,
 * and Register/UnregisterPlayer show or hide the crosshair and button prompts.
 */
using UnityEngine;
using System;

namespace Evdarel
{
    /// <summary>
    /// Harpoon weapon/pickup mechanic for co-op ship.
    /// Controls:
    /// - Stick: aim weapon
    /// - Action Button 1 (Jump): shoot harpoon and pull back
    /// - Action Button 2 (Action): reel in
    /// </summary>
    public class HarpoonStation : BaseStation
    {
        /// <summary>
        /// Used only in Awake to place the crosshair on the visual's local forward axis, so
        /// changing it later has no effect.
        /// </summary>
        public float CrosshairDistance = 10f;
        public HarpoonGunView Harpoon;
        public GameObject Crosshair;

        Vector3 aimDir;

        public GameObject ShootIndication;
        public GameObject ReelInIndication;

        /// <summary>
        /// Set on press and cleared on release by OnSubmitAction; Update reads it every frame.
        /// </summary>
        bool reelingIn = false;

        /// <summary>
        /// The limit passed to ShortenRope, chosen in onAttached: 0 when a pickup is hooked, 5 for
        /// anything else.
        /// </summary>
        float ropeReelInLimit;

        public override void Awake()
        {
            base.Awake();
            Harpoon.OnHarpoonAttached += onAttached;
            Harpoon.OnHarpoonDetached += onDetached;

            // Parenting the crosshair to Visual makes it turn with the rotation OnStick copies
            // onto Visual, keeping it in line with the aim.
            Crosshair.transform.SetParent(Visual.transform);
            Crosshair.transform.localPosition = new Vector3(0, 0, CrosshairDistance);
        }

        void Start()
        {
            Harpoon.SetOwner(Owner);
        }

        void OnDestroy()
        {
            // Removes the same two handlers added in Awake so the gun no longer calls into this
            // destroyed station.
            Harpoon.OnHarpoonAttached -= onAttached;
            Harpoon.OnHarpoonDetached -= onDetached;
        }

        void Update()
        {
            // Reeling needs a hooked object, an online rope and a state other than CRASH_HOME or
            // DIVE. The flag is kept otherwise, so a held button resumes reeling once these hold
            // again.
            if (Harpoon.Hooked != null && Harpoon.HarpoonRope.RopeOnline && GameView.Instance.CurrentState != GameModel.State.CRASH_HOME && GameView.Instance.CurrentState != GameModel.State.DIVE)
            {
                if (reelingIn)
                {
                    // Runs once per Update call with a fixed step of 0.1, not scaled by
                    // Time.deltaTime.
                    Harpoon.ShortenRope(0.1f, ropeReelInLimit);
                }
            }
        }

        private void onAttached()
        {
            ReelInIndication.SetActive(true);
            // A hooked object carrying a PickupView gets limit 0; any other object gets 5.
            if (Harpoon.Hooked.GetComponent<Items.PickupView>() != null)
            {
                ropeReelInLimit = 0f;
            }
            else
            {
                ropeReelInLimit = 5f;
            }
        }

        private void onDetached()
        {
            ReelInIndication.SetActive(false);
        }

        public override void OnInterAction(bool pressed)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            // Both press and release are forwarded; the gun decides what each one does.
            Harpoon.ShootTrigger(pressed);
        }
        public override void OnSubmitAction(bool pressed)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            reelingIn = pressed;
        }

        public override void OnStick(Vector2 axis)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            // A squared magnitude of 0.1 is a stick deflection of about 0.32. Smaller input is
            // ignored, so the last aim is kept.
            if (axis.sqrMagnitude > 0.1f)
            {
                // Takes the angle CalculateRotation gives for the stick, subtracts 90 degrees and
                // applies it as a yaw.
                Vector3 newRot = new Vector3(0, CalculateRotation(axis.x, axis.y) - 90, 0);
                Harpoon.RotateWeapon(Quaternion.Euler(newRot));

                // Copied after RotateWeapon so Visual, and the crosshair parented to it, match the
                // gun's new rotation.
                Visual.transform.rotation = Harpoon.transform.rotation;
            }
        }

        public override void RegisterPlayer(CoopPlayer p)
        {
            Crosshair.SetActive(true);
            // Both prompts show the registering player's buttons. The reel-in prompt is only
            // switched on later, by onAttached.
            ShootIndication.GetComponent<VisualButtonDisplay>().SetPlayerID(p.PlayerID);
            ReelInIndication.GetComponent<VisualButtonDisplay>().SetPlayerID(p.PlayerID);
            ShootIndication.SetActive(true);
            base.RegisterPlayer(p);
        }

        public override void UnregisterPlayer()
        {
            Crosshair.SetActive(false);
            ReelInIndication.SetActive(false);
            ShootIndication.SetActive(false);
            base.UnregisterPlayer();
        }

    }
}
