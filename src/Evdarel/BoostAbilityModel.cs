using UnityEngine;
namespace Evdarel{
    [System.Serializable]
    public sealed class BoostAbilityModel : TimeBasedSpecialAbilityModel
    {
        /// <summary>
        /// The durationof the boost.
        /// </summary>
        [Tooltip("The durationof the boost.")]
        public float boostDuration;

        private readonly float _cooldown;

        /// <summary>
        /// The final speed will get multiplied by this factor
        /// </summary>
        [Tooltip("The final speed will get multiplied by this factor")]
        public float BoostSpeedFactor = 3.0f;

        /// <summary>
        /// The duration until the final speed has reached.
        /// </summary>
        [Tooltip("The duration until the final speed has reached.")]
        public float DurationToBoost = 1.0f;

        /// <summary>
        /// Cooldown is tied to the ramp time: the default 1s ramp gives a 2s cooldown.
        /// </summary>
        public override float Cooldown
        {
            get { return 2.0f * DurationToBoost; }
        }

        /// <summary>
        /// Total active time is the ramp plus the boost: 1s plus boostDuration.
        /// </summary>
        public override float Duration
        {
            get { return DurationToBoost + boostDuration; }
        }
    }
}
