/*
 * Object pool for one prefab: it is filled with a given size, can be expanded, and hands out
 * objects placed at a position and rotation.
 */
using UnityEngine;

namespace Evdarel
{
    public interface IObjectPool
	{
       GameObject PoolPrefab { get; }
       void InstatiatePoolPrefab(int size);
       PoolGameObject ExpandPool();
       GameObject GetPooledObject(Vector3 position, Quaternion rotation);
    }
}
