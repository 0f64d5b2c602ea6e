/*
 * Spawns a prefab through SpawnOutOfSign, or from above or below a given position, returning a
 * Transform.
 */
using UnityEngine;

namespace Evdarel
{
    public interface ISpawnManager
    {
        Transform SpawnOutOfSign( Transform prefab);
        Transform SpawnFromAbove(Transform prefab, Vector3 pos);
        Transform SpawnFromBelow(Transform prefab, Vector3 pos);
    }
}
