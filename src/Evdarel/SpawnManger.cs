/*
 * Acts as the scene's spawn service, kept as a single instance. SpawnFishes drives a coroutine
 * that triggers placeholder spawners in shuffled rounds, one per frame. The coroutine waits while
 * the game is outside LEVEL and LEVEL_RISE and abandons the run on DIVE. The other methods place
 * single prefabs, either around the player at a fixed distance or above or below a point through
 * the inherited spawn-with-animation helpers.
 */
using System.Collections;
using CydaNix.Util;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    public class SpawnManger : Spawner, ISpawnManager
    {
        public static SpawnManger Instance;

        private Coroutine _currentRoutine;

        public void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                // Destroying only the component leaves the duplicate's GameObject in place, while
                // Instance stays the first one.
                Destroy(this);
            }
        }

        private Vector3 getOutOfSignPosition()
        {
            int randomSign = RealRandom.Next(-1, 1);
            if (randomSign == 0)
            {
                randomSign = 1;
            }

            Vector2 planeVec2 = Vector2.zero;
            // Gives a point 100 units from the player at a random whole-degree angle, at the
            // player's height.
            Utils.Helpers.VectorHelper.PolarToCartesian(100, RealRandom.Next(0, 359), out planeVec2);
            Vector3 startingPoint = GameView.Instance.LevelView.PlayerTransform.position;
            startingPoint += new Vector3(planeVec2.x, 0, planeVec2.y);
            return startingPoint;
        }

        public void SpawnFishes(IPlaceHolderSpawner[] spawners, int numFishesToSpawn)
        {
            // Starting again cancels the run in progress, so only one routine started here runs at
            // a time.
            if (_currentRoutine != null)
            {
                StopCoroutine(_currentRoutine);
            }
            _currentRoutine = StartCoroutine(SpawnFishesRoutine(spawners, numFishesToSpawn));
        }


        private IEnumerator SpawnFishesRoutine(IPlaceHolderSpawner[] spawners, int numFishesToSpawn)
        {
            if (spawners.Length == 0)
            {
                yield break;
            }
            // Rounds repeat until the requested count is covered. With 3 spawners and 7 fish, the
            // rounds spawn 3, then 3, then 1, leaving 7 - 9 = -2 and ending the loop. Each round
            // reshuffles, so the order of spawners changes between rounds.
            do
            {
                spawners.Shuffle();
                int count = Mathf.Min(spawners.Length, numFishesToSpawn);
                for (int i = 0; i < count; i++)
                {
                    // Waits frame by frame until the state is LEVEL or LEVEL_RISE; entering DIVE
                    // ends the whole run and leaves the rest unspawned.
                    while (GameView.Instance.CurrentState != GameModel.State.LEVEL &&
                           GameView.Instance.CurrentState != GameModel.State.LEVEL_RISE)
                    {
                        if (GameView.Instance.CurrentState == GameModel.State.DIVE)
                        {
                            yield break;
                        }
                        yield return null; ;
                    } 
                    spawners[i].Spawn();
                    // Yielding after each spawn spreads the spawns over frames.
                    yield return null;
                }
                // An empty spawner array would subtract zero, so it ends the routine before the loop.
                numFishesToSpawn -= spawners.Length;
            } while (numFishesToSpawn > 0);
            yield break;
        }

        public Transform SpawnOutOfSign(Transform prefab)
        {
            // Skips the visibility check, so the object may appear on screen, and uses the
            // prefab's own rotation.
            return Spawn(getOutOfSignPosition(), prefab, prefab.rotation, false, true);
        }

        public Transform SpawnFromAbove(Transform prefab, Vector3 pos)
        {   
            //Could spawn outside the sky-sphere
            return SpawnFromAbove(pos, prefab, prefab.rotation);
        }

        public Transform SpawnFromBelow(Transform prefab, Vector3 pos)
        {   
            //Could spawn outside the sky-sphere
            return SpawnFromBelow(pos, prefab, prefab.rotation);
        }
    }

}
