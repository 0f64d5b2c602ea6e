/*
 * Tuning values for an accelerating shot, on top of the base shot settings.
 */
using System;
using UnityEngine;

namespace Evdarel
{
	[Serializable]
	public class AcceleratingShotModel : ShotModel
	{

        [Tooltip("acceleration factor")]
        public float acceleration = 1f;

        /// <summary>
        /// Copied into speed whenever the shot view activates or deactivates.
        /// </summary>
        public float initalSpeed = -1;

        public float maxspeed = 10f;
		
		public bool raycastTest = true;
	}
}
