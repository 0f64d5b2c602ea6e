/*
 * Instantiates prefabs up to a fixed count and tracks each one in a slot array, where a null entry
 * counts as free. Destroyed objects compare equal to null in Unity, so destroying a spawned object
 * frees its slot. On Start the spawner registers itself with GameView and, if _resetOnNewLevel is
 * set, forgets all slots whenever the level changes.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel
{
    public class LimitedSpawner : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _prefabs;
        [SerializeField]
        private int _limit = 100;
        [SerializeField]
        private LimitedSpawnerType _spawnerType;
        [SerializeField]
        private bool _resetOnNewLevel = true;

        private GameObject[] _spawned;

        public LimitedSpawnerType SpawnerType => _spawnerType;

        private void Awake()
        {
            // The array is sized once from _limit; a limit of 0 makes every spawn return null.
            _spawned = new GameObject[_limit];
        }

        [UsedImplicitly]
        private void Start()
        {
            if (_resetOnNewLevel)
            {
                LevelModel.OnLevelChanged += LevelChanged;
            }
            GameView.Instance.RegisterLimitedSpawner(this);
        }

        private void LevelChanged(object sender, EventArgs<int> e)
        {
            // Objects already spawned stay in the scene but no longer count toward the limit.
            Array.Clear(_spawned, 0, _spawned.Length);
        }

        private int GetFreeArrayIndex()
        {
            for (int i = 0; i < _spawned.Length; i++)
            {
                if (_spawned[i] == null)
                {
                    return i;
                }
            }

            return -1;
        }

        public GameObject SpawnCustom(GameObject spawn)
        {
            int index = GetFreeArrayIndex();

            if (index < 0)
            {
                return null;
            }

            GameObject spawnObject = Instantiate(spawn);

            _spawned[index] = spawnObject;
            return spawnObject;
        }

        public GameObject SpawnPrefab()
        {
            int index = GetFreeArrayIndex();

            if (index < 0)
            {
                return null;
            }

            // Picks uniformly; _prefabs needs at least one entry.
            int type = UnityEngine.Random.Range(0, _prefabs.Length);
            GameObject spawn = Instantiate(_prefabs[type]);

            _spawned[index] = spawn;
            return spawn;
        }
    }
}
