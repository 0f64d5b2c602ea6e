using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    /// <summary>
    /// <c>Controller</c> for all MVC class objects that MAY NEED to POOL GameObjects,
    /// may for and instantiate of <c><see cref="GameObject"/></c>
    /// </summary>
    /// <typeparam name="M">A Model of Type (<see cref="ObjectPoolModel"/>)</typeparam>
    public class ObjectPoolController<M> : BaseController<M> where M : ObjectPoolModel
    {
    }

    /// <summary>
    /// <c>Model</c> for all MVC class objects that MAY NEED to POOL GameObjects
    /// </summary>
    [System.Serializable]
    public class ObjectPoolModel : BaseModel
    {
        public int InitalPoolSize;

        public bool AllowPoolExpanding;


        public bool AutoReShrink;


        public GameObject PoolPrefab;


        private bool poolIsExpanded;

        public bool PoolIsExpanded
        {
            get => poolIsExpanded;
            set => poolIsExpanded = value;
        }

        /// TimeOut to shrink the pool back to normal
        public float ExpandTimeout = 5.0f;


        private float lastTimePooled;

        public float LastTimePooled
        {
            get => lastTimePooled;
            set => lastTimePooled = value;
        }

        private float lastTimeExpanded;

        public float LastTimeExpanded
        {
            get => lastTimeExpanded;
            set => lastTimeExpanded = value;
        }
    }

    /// <summary>
    /// <c>View</c> for all MVC class objects that MAY NEED to POOL GameObjects,
    /// may instantiate of <c><see cref="GameObject"/></c>
    /// </summary>
    /// <typeparam name="M">A Model of Type (<see cref="ObjectPoolModel"/>)</typeparam>
    /// <typeparam name="C">A Controller of Type (<see cref="ObjectPoolController{M}"/>)</typeparam>
    public class ObjectPoolView<M, C> : BaseView<M, C>, IObjectPool
        where M : ObjectPoolModel
        where C : ObjectPoolController<M>, new()
    {
        /// amount of active object pooled
        private int _activeObjects;
        public List<PoolGameObject> ObjectPool = new List<PoolGameObject>();

        /// <summary>
        /// <c>GameObject</c> pool prefab to instantiate
        /// </summary>
        public GameObject PoolPrefab
        {
            get => Model.PoolPrefab;
        }


        /// <summary>
        /// Registers the pool at <see cref="GameView"/>.
        /// Instantiate the right amount oof objects that will be pooled.
        /// </summary>
        public void Start()
        {
            Ini();
            RegisterUpdate();
        }

        public override void OnUpdate()
        {
            base.OnUpdate();
            // The pool shrinks only after ExpandTimeout seconds have passed since the last
            // expansion and the active count has fallen back to the initial size or below.
            if (Model.PoolIsExpanded && Model.AutoReShrink && GetActiveCount() <= Model.InitalPoolSize &&
                Time.time > Model.LastTimeExpanded + Model.ExpandTimeout)
                ShrinkPool();
        }

        public override void OnDestroy()
        {
            UnregisterUpdate();
            base.OnDestroy();
        }

        /// <summary>
        /// Setup pool and register it inside the GameView
        /// </summary>
        public virtual void Ini()
        {
            GameView.Instance.RegisterObjectPool(this);
            _activeObjects = 0;
            ObjectPool.Clear();
            InstatiatePoolPrefab(Model.InitalPoolSize);
        }

        /// <summary>
        /// Instantiate the pool object.
        /// </summary>
        public virtual void InstatiatePoolPrefab(int size)
        {
            for (int i = 0; i < size; i++)
            {
                // New objects are parked at y = -200, out of view, until they are taken from the
                // pool.
                GameObject o = Instantiate(Model.PoolPrefab, new Vector3(0f, -200f, 0f),
                    Model.PoolPrefab.transform.rotation);

                PoolGameObject poolGo = o.GetComponent<PoolGameObject>();
                if (poolGo == null)
                {
                    poolGo = o.AddComponent<PoolGameObject>();
                }

                // Deactivate runs before the handler is subscribed, so this initial deactivation
                // does not decrement _activeObjects.
                poolGo.Deactivate();
                poolGo.OnDeactivate += PoolObject;
                ObjectPool.Add(poolGo);
            }
        }

        /// <summary>
        /// Pool object and decrement the count of active objects
        /// </summary>
        /// <param name="poolGo">the object to pool</param>
        protected virtual void PoolObject(PoolGameObject poolGo)
        {
            _activeObjects--;
        }

        /// <summary>
        /// Expand the pool and instantiate a new object
        /// </summary>
        public virtual PoolGameObject ExpandPool()
        {
            Model.LastTimeExpanded = Time.time;
            GameObject o = Instantiate(Model.PoolPrefab, new Vector3(0f, -200f,
                0f), Model.PoolPrefab.transform.rotation);
            PoolGameObject poolGo = o.GetComponent<PoolGameObject>();
            if (poolGo == null)
            {
                poolGo = o.AddComponent<PoolGameObject>();
            }

            poolGo.Deactivate();
            poolGo.OnDeactivate += PoolObject;
            ObjectPool.Add(poolGo);
            Model.PoolIsExpanded = true;
            return poolGo;
        }

        /// <summary>
        /// Returns a inactive object from the pool and "moves" it to custom position.
        /// </summary>
        /// <returns>game object form the pool</returns>
        public virtual GameObject GetPooledObject(Vector3 position, Quaternion rotation)
        {
            Model.LastTimePooled = Time.time;
            int count = ObjectPool.Count - 1;
            PoolGameObject poolGo = null;

            // iterate backwards, last object get most likely last time used
            for (int i = count; i >= 0; i--)
            {
                PoolGameObject go = ObjectPool[i];

                // A slot is free only when it is both marked inactive and not active in the scene.
                if (go == null || go.Active || go.isActiveAndEnabled)
                {
                    continue;
                }

                poolGo = ObjectPool[i];
                break;
            }

            if (poolGo == null && Model.AllowPoolExpanding)
            {
                poolGo = ExpandPool();
            }

            // A null return means the pool is exhausted and expanding is disabled; callers have to
            // handle it.
            if (poolGo == null)
            {
                return null;
            }

            _activeObjects++;

            // The object is positioned before Activate, so its components wake at the target
            // position instead of the parking spot.
            poolGo.transform.position = position;
            poolGo.transform.rotation = rotation;

            poolGo.Activate();

            return poolGo.gameObject;
        }


        /// <summary>
        /// Shrink the pool to normal. deletes game objects
        /// </summary>
        public virtual void ShrinkPool()
        {
            if (!Model.AutoReShrink)
            {
                return;
            }

            Model.PoolIsExpanded = false;

            int count = ObjectPool.Count;
            int shrinkAmount = count - Model.InitalPoolSize;
            int deletedCount = 0;
            // Removal goes backwards so RemoveAt keeps the earlier indices valid; objects still in
            // use are skipped, so the pool can end up above InitalPoolSize.
            for (int i = count - 1; i >= 0; i--)
            {
                if (deletedCount >= shrinkAmount)
                {
                    break;
                }

                // Pool entries that were already destroyed elsewhere are removed and counted
                // towards the shrink amount.
                if (ObjectPool[i] == null)
                {
                    deletedCount++;
                    ObjectPool.RemoveAt(i);
                }
                else if (!ObjectPool[i].isActiveAndEnabled)
                {
                    deletedCount++;
                    Destroy(ObjectPool[i].gameObject);
                    ObjectPool.RemoveAt(i);
                }
            }
        }

        private int GetActiveCount()
        {
            return _activeObjects;
        }
    }
}
