/*
 * Spawns and returns a Transform, reports a name, and exposes a settable GameObject.
 */
using UnityEngine;

namespace Evdarel
{
    public interface IPlaceHolderSpawner
    {
        Transform Spawn();
        string GetName();
        GameObject GO { get; set; }
    }
}
