/*
 * Fuse timer state and fuse length for a shot that explodes on its own.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    [Serializable]
    public class AutomaticExplodeShotModel : ShotModel
    {
        public float timer;

        [Tooltip("explode after seconds")] public float explodeTime = 1f;
    }
}
