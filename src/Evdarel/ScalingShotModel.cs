/*
 * Settings for a shot that scales from startscale to endscale over its lifetime, with an optional
 * fading throw push and optional fake gravity starting at fakeGravityStart.
 */
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class ScalingShotModel : ShotModel
    {
        [Tooltip("scaling factor")]
        public Vector3 startscale = new Vector3(1, 1, 1);

        public Vector3 endscale = new Vector3(1, 1, 1);
        public bool degradingdamage = true;
        public bool addFakeGravity = true;
        public Vector3 fakeGravityStart = new Vector3(0, 0, 0);
        public bool addThrowAcceleration = true;
        public Vector3 throwAcceleration = new Vector3(0, 0, 0);
        public float timeTillStandstill = 0.25f;
    }
}
