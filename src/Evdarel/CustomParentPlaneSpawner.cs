/*
 * Spawns a plane through the base spawner and then reparents it to an ancestor of this object.
 */
using UnityEngine;

namespace Evdarel
{
    public class CustomParentPlaneSpawner : PlaneSpawner
    {
        [SerializeField, Tooltip("Spawn plane in n-th parent")]
        private int _parentIndex;

        public override Transform SpawnPlane()
        {
            Transform plane = base.SpawnPlane();
            Transform parent = transform;
            // A value of 0 keeps this transform and 2 reaches the grandparent; the hierarchy must
            // be at least that deep.
            for (int i = 0; i < _parentIndex; i++)
            {
                parent = parent.parent;
            }
            plane.SetParent(parent);

            return plane;
        }
    }
}
