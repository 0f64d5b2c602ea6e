/*
 * Serializable settings and runtime state for a raycast-steered AI: ray count, ray length, fan
 * width and turn limit, together with its target, temporary target, speed and lock flags.
 */
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class AIRaycastPathfindingModel : BaseModel
    {

        public float rayLenght = 10f;

        public float maxTurnAngle = 10f;

        public int nrOfRays = 5;

        public int fanWideness = 1, minFanWideness = 2;

        public bool AlwaysProcess;

        public AIRaycastPathfindingModel() { }

        public bool AnimLock { get; set; }

        public bool SwayLock { get; set; }

        public VecOrTrans TargetPos { get; set; }

        public Vector3 TempTargetPos { get; set; }

        public float Speed { get; set; }

        public bool CanMove { get; set; }
    }
}
