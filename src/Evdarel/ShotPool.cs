/*
 * A shot pool that hands the ShotGameStateBroadcaster found on a parent to every pooled object
 * implementing IShotView. This happens both after the base pool creates its initial batch and for
 * each object added by expansion.
 */
using UnityEngine;

namespace Evdarel
{
    public class ShotPoolController : ObjectPoolController<ObjectPoolModel>
    {
    }

    public class ShotPoolView : ObjectPoolView<ObjectPoolModel, ShotPoolController>
    {
        private ShotGameStateBroadcaster _broadcaster;

        public override void Awake()
        {
            base.Awake();
            // Fetched in Awake so it is set before Start runs Ini, which creates the initial
            // objects; it stays null if no parent carries one.
            _broadcaster = GetComponentInParent<ShotGameStateBroadcaster>();
        }

        public override void InstatiatePoolPrefab(int size)
        {
            base.InstatiatePoolPrefab(size);
            // Walks the whole list rather than only the size new entries, so earlier objects
            // receive the broadcaster again on repeat calls.
            int count = ObjectPool.Count;
            for (int i = 0; i < count; i++)
            {
                IShotView shotView = ObjectPool[i].GetComponent<IShotView>();
                if (shotView == null)
                {
                    continue;
                }

                shotView.InitBroadcaster(_broadcaster);
            }
        }

        public override PoolGameObject ExpandPool()
        {
            PoolGameObject poolObject = base.ExpandPool();
            IShotView shotView = poolObject.GetComponent<IShotView>();
            if (shotView != null)
            {
                shotView.InitBroadcaster(_broadcaster);
            }

            return poolObject;
        }
    }
}
