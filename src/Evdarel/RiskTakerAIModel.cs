/*
 * Plane AI model holding the distance trigger and duration, in seconds, of a shift.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class RiskTakerAIModel : PlaneAIModel {

		[Header("Daredevil Shift")]
		public float ShiftDistance = 15f;
		public float ShiftTime = 1.5f;
	}
}
