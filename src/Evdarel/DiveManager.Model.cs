/*
 * Holds the tunable settings for diving and crashing (movement, crash speed curve, dive speed
 * limits) plus runtime state such as the start position, crash start time and current mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class DiveManagerModel : BaseModel
    {
        [Header("Movement")]
        public float forwardSpeed;
        public float rotationSpeed;
        public float planeDistance;
        public float startHeight;

        public Vector3 StartPos { get; set; }
        public Vector3 endPos = Vector3.zero;

        public float TimeCrashStarted { get; set; }
        [Header("Crash")]
        public float crashRadius;
        public AnimationCurve CrashSpeedCurve;
        public float CrashTimeToMax = 3f;
        public float MaxCrashSpeed = 30000f;

        /// <summary>
        /// A set, so each crashed island is recorded at most once.
        /// </summary>
        public HashSet<Island> CrashedIslands { get; set; }

        /// <summary>
        /// Kept out of serialization, so it starts each load at its default, NONE.
        /// </summary>
        [NonSerialized] public DiveMode diveMode;
        public float InitalDiveSpeed = 5000f;
        public float DiveSpeedStep = 5000f;
        public float MaxDiveSpeed = 20000f;

        public enum DiveMode
        {
            NONE = 0,
            DIVE = 1,
            CRASH = 2,
        }
    }
}
