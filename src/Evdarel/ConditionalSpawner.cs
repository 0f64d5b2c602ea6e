/*
 * Counts player kills reported by PlaneAIModel and, once nrOfConditionsNeeded is reached, spawns
 * the prefab at one of spawnPositions. OnConditionMet fires for each counted kill and OnSpawn
 * fires once a spawn succeeds. Every game state change clears both the count and the spawned flag,
 * so each state starts a fresh tally.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public class ConditionalSpawner : Spawner
    {
        public event Action OnConditionMet;

        public Vector3[] spawnPositions;
        /// <summary>
        /// Threshold for spawning; with 0, the first kill skips the count and spawns at once.
        /// </summary>
        public int nrOfConditionsNeeded;
        public int currentConditionsMet { get; private set; }
        /// <summary>
        /// Stays false after a failed spawn attempt, so every later kill at or above the threshold
        /// tries again.
        /// </summary>
        bool alreadySpawned;
        bool isInPause;
        public Transform prefab;

        public event Action OnSpawn;

        public void Awake()
        {
            RegisterBeforeGameState();
            RegisterGameState();
            PlaneAIModel.OnKilledByPlayer += NewConditionMet;
        }
        
        public override void OnDestroy()
        {
            PlaneAIModel.OnKilledByPlayer -= NewConditionMet;
            base.OnDestroy();
        }

        /// <summary>
        /// Pause and story screen set isInPause and options leave it unchanged; any other incoming
        /// state clears it.
        /// </summary>
        public override void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                case GameModel.State.PAUSE:
                case GameModel.State.STORY_SCREEN:
                    isInPause = true;
                    break;
                case GameModel.State.OPTIONS:
                    //do nothing
                    break;
                default:
                    isInPause = false;
                    break;
            }
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            Reset();
        }

        void Reset()
        {
            alreadySpawned = false;
            currentConditionsMet = 0;
        }

        /// <summary>
        /// The count stops at the threshold. With nrOfConditionsNeeded 3, the third kill raises the
        /// count to 3 and triggers the spawn, while a fourth kill neither counts nor raises
        /// OnConditionMet.
        /// </summary>
        public void NewConditionMet()
        {
            if (currentConditionsMet < nrOfConditionsNeeded)
            {
                currentConditionsMet++;
                if (OnConditionMet != null)
                {
                    OnConditionMet();
                }
            }

            // OnSpawn is raised only when SpawnPlanes reports success.
            if (currentConditionsMet >= nrOfConditionsNeeded && alreadySpawned == false)
            {
                alreadySpawned = SpawnPlanes();
                if (OnSpawn != null && alreadySpawned)
                {
                    OnSpawn();
                }
            }
        }

        /// <summary>
        /// Positions are tried in the order Shuffle leaves the array, which is the array itself.
        /// The first Spawn call that returns a non-null Transform ends the loop, so at most one
        /// plane spawns per call, and an empty array returns false.
        /// </summary>
        bool SpawnPlanes()
        {
            spawnPositions.Shuffle();

            for (int i = 0; i < spawnPositions.Length; i++)
            {
                Transform spawnedAI = Spawn(spawnPositions[i],prefab,Quaternion.identity, true, true);
                if (spawnedAI != null)
                    return true;
            }

            return false;

        }
    }
}
