/*
 * Turns horizontal stick input into a rudder angle that steers the owner's ship. With PAPSteering
 * on, the stick goes straight to Owner.Movement as an absolute direction. Otherwise each stick
 * update adds to currentRudderPosition, clamped to ±maxUserSteering, and sensitivity drops once
 * the angle passes maxDefaultSteering. Update, only in the LEVEL state, first eases any angle
 * beyond the default limit back when the stick is released, then rotates the visuals, then sends
 * the angle to the ship scaled by engine speed. Registering a player shows the rudder canvas and
 * unregistering hides it.
 */
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// Rudder mechanic for co-op ship.
    /// Control: stick left/right
    /// Default steer angle: 30°
    /// </summary>
    public class RudderStation : BaseStation
    {
        /// <summary>
        /// Degrees added per OnStick call for each unit of stick x; at x = 0.5 the default adds 1
        /// degree per call.
        /// </summary>
        [Tooltip("Rudder sensitivity when not over-steering")]
        [SerializeField]
        private float rudderDefaultSensitivity = 2;
        [Tooltip("Rudder sensitivity when actively over-steering")]
        [SerializeField]
        private float rudderOversteerSensitivity = 0.6f;
        [Tooltip("The maximum angel of regular steering")]
        [SerializeField]
        private float maxDefaultSteering = 30;
        [Tooltip("The maximum angel of actively over-steering")]
        [SerializeField]
        private float maxUserSteering = 45;
        [Tooltip("The speed * Time.delta at which over-steering will fall back to maximum default steering")]
        [SerializeField]
        private float steerBackSpeed = 2f;

        private bool isResetting;

        [SerializeField]
        RectTransform rudderVisual;

        /// <summary>
        /// Chooses by the current angle: at 31 degrees with the defaults, full stick adds 0.6 per
        /// call instead of 2, so pushing past 30 is slower.
        /// </summary>
        float rudderSensitivity
        {
            get
            {
                if (Mathf.Abs(currentRudderPosition) > maxDefaultSteering)
                {
                    return rudderOversteerSensitivity;
                }
                else
                {
                    return rudderDefaultSensitivity;
                }
            }
        }


        float maxSteering
        {
            get
            {
                if (CurrentPlayer != null)
                {
                    return maxUserSteering;
                }
                return maxDefaultSteering;
            }
        }
        /// <summary>
        /// Lower bound on the engine speed factor in updateSteeringDir, so the rudder still has a
        /// small effect at standstill.
        /// </summary>
        [SerializeField]
        private float minSteering = 0.01f;
        Canvas RudderCanvas;

        /// <summary>
        /// True while the stick is outside the dead zone; while it is true, checkOverSteering
        /// leaves the angle alone.
        /// </summary>
        bool isActivelySteering;
        public EngineStation Engine;

        /// <summary>
        /// Signed rudder angle in degrees, positive for stick right, kept within ±maxUserSteering
        /// by the clamp in OnStick.
        /// </summary>
        float currentRudderPosition;
        [SerializeField]
        private bool PAPSteering = false;

        public override void Awake()
        {
            base.Awake();

            // Expects rudderVisual's parent to carry the Canvas that RegisterPlayer and
            // UnregisterPlayer toggle.
            RudderCanvas = rudderVisual.parent.GetComponent<Canvas>();
        }

        public override void OnStick(Vector2 axis)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            // Input inside the dead zone (magnitude 0.1 or less) is sent as zero, so absolute
            // steering stops when the stick is released.
            if (PAPSteering)
            {
                if (axis.sqrMagnitude > 0.01f)
                {
                    Owner.Movement.LevelSteeringAbsolute(axis);
                }
                else
                {
                    Owner.Movement.LevelSteeringAbsolute(Vector2.zero);
                }
            }
            else
            {
                // Example: at 44 degrees, full right stick adds the oversteer 0.6, giving 44.6,
                // which the clamp caps at 45.
                if (axis.sqrMagnitude > 0.01f)
                {
                    isActivelySteering = true; //Check for over steering

                    //Change rudder
                    currentRudderPosition = Mathf.Clamp(currentRudderPosition + (axis.x * rudderSensitivity), -maxUserSteering, maxUserSteering);
                }
                else
                {
                    // Releasing the stick keeps the angle; only the part beyond
                    // ±maxDefaultSteering is eased back by checkOverSteering.
                    isActivelySteering = false;
                }   
            }

            base.OnStick(axis);
        }

        private void Update()
        {
            // Outside LEVEL, the angle, the visuals and the ship's steering input are not updated.
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                checkOverSteering();

                //Update current Rudder position
                updateRudderVisual();

                //Perform ship rotation
                updateSteeringDir();
            }
        }

        /// <summary>
        /// Lerp moves a fraction Time.deltaTime * steerBackSpeed toward the default limit each
        /// frame. Example: at 45 with dt 0.02 and speed 2, t = 0.04, so 45 + (30 - 45) * 0.04 =
        /// 44.4. Angles within ±30 are not changed.
        /// </summary>
        private void checkOverSteering()
        {
            if (!isActivelySteering)
            {
                if (currentRudderPosition > maxDefaultSteering)
                {
                    currentRudderPosition = Mathf.Lerp(currentRudderPosition, maxDefaultSteering, Time.deltaTime * steerBackSpeed);
                }
                else if (currentRudderPosition < -maxDefaultSteering)
                {
                    currentRudderPosition = Mathf.Lerp(currentRudderPosition, -maxDefaultSteering, Time.deltaTime * steerBackSpeed);
                }
            }
        }

        private void updateSteeringDir()
        {
            // Turn speed takes the size of the angle, whichever side it is on.
            Owner.SetTurnSpeed(Mathf.Abs(currentRudderPosition));
            // The speed factor is clamped to [minSteering, 1]. A 30 degree rudder at speed 0.5
            // sends 15, and at standstill sends 30 * 0.01 = 0.3.
            Owner.Movement.LevelSteeringRelative(new Vector2(currentRudderPosition * Mathf.Clamp(Engine.CurrentLinearSpeed, minSteering, 1), 0)); //relative to current move speed
        }

        private void updateRudderVisual()
        {
            // The UI dial turns about z, and the 3D visual turns about y with the opposite sign.
            rudderVisual.localRotation = Quaternion.Euler(0, 0, currentRudderPosition);
            Visual.transform.localRotation = Quaternion.Euler(0, -currentRudderPosition, 0);
        }

        private float getLinearOwnerSpeed()
        {
            // InverseLerp maps the owner's speed to 0..1 against Model.MaxSpeed and clamps values
            // outside that range.
            return Mathf.InverseLerp(0, Owner.Model.MaxSpeed, Owner.Movement.Speed);
        }

        public override void RegisterPlayer(CoopPlayer p)
        {
            // The rudder canvas is shown only while a player occupies the station.
            RudderCanvas.enabled = true;
            base.RegisterPlayer(p);
        }

        public override void UnregisterPlayer()
        {
            RudderCanvas.enabled = false;
            base.UnregisterPlayer();
        }
    }
}
