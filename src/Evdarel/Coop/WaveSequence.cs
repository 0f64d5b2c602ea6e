/*
 * Serializable pairing of a wave formation with the list of GameObjects it spawns.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Coop
{
    [System.Serializable]
    public struct WaveSequence
    {
        public WaveFormation Formation;
        public List<GameObject> Spawn;
    }
}
