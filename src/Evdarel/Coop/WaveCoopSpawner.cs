/*
 * Spawns enemy waves in cooperative play: while the level runs on the configured layer, a timer
 * starts a coroutine that lays out one random wave sequence just past a random screen edge. The
 * planes face the player and appear one per frame. Red or black ace variants replace a plane's
 * prefab when the ace manager asks for them on the current layer. WaveFormation assets supply the
 * local offset of each plane in a wave.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Evdarel.DalraDor;
using UnityEngine;

namespace Evdarel.Coop
{
    public class WaveCoopSpawner : MonoListener
    {
        [SerializeField]
        private int _spawnLayer;
        [SerializeField]
        private float _spawnTime = 60f;
        [SerializeField]
        private float _distanceFromScreenEdge = 10f;

        [SerializeField]
        private List<WaveSequence> _sequences = new List<WaveSequence>();

        private float _timer;

        private void OnEnable()
        {
            // Outside cooperative play nothing is registered, so the component stays idle even
            // while enabled.
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
                return;
            
            RegisterUpdate();
            RegisterGameState();
        }

        private void OnDisable()
        {
            UnregisterUpdate();
            UnregisterGameState();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // Only the switch into LEVEL decides here: the update runs while the current layer
            // equals _spawnLayer and is stopped on any other layer, and other states leave
            // registration as it was.
            if (e.Value == GameModel.State.LEVEL)
            {
                if (_spawnLayer == GameView.Instance.LevelView.CurrentLayer)
                    RegisterUpdate();
                else
                    UnregisterUpdate();
            }
        }

        public override void OnUpdate()
        {
            if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
                return;
            
            _timer += Time.deltaTime;
            // With _spawnTime 60, a wave starts on the first frame past 60 accumulated seconds,
            // and the timer restarts at zero. _sequences must hold at least one entry.
            if (_timer > _spawnTime)
            {
                _timer = 0;
                StartCoroutine(SpawnSequence(UnityEngine.Random.Range(0, _sequences.Count)));
            }
        }

        private IEnumerator SpawnSequence(int seqId)
        {
            WaveSequence sequence = _sequences[seqId];
            Vector3 playerPos = GameView.Instance.LevelView.PlayerCoop.myTransform.position;
            Camera cam = Camera.main;
            // The projection distance is the camera's height above the current layer's plane, so
            // the rect covers the area visible at that layer. Its x and y are used as world x and
            // z.
            Rect screenRect = RMath.CalculateProjectionScreenRect(cam, cam.transform.position.y - GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval);
            int rndSide = UnityEngine.Random.Range(0, 4);
            Vector3 spawnCenter;
            switch (rndSide)
            {
                case 0:
                    //left
                    spawnCenter = new Vector3(screenRect.xMin, playerPos.y, screenRect.y + screenRect.height / 2);
                    break;
                case 1:
                    //down
                    spawnCenter = new Vector3(screenRect.x + screenRect.width / 2, playerPos.y, screenRect.yMin);
                    break;
                case 2:
                    //right
                    spawnCenter = new Vector3(screenRect.xMax, playerPos.y, screenRect.y + screenRect.height / 2);
                    break;
                default:
                    //up
                    spawnCenter = new Vector3(screenRect.x + screenRect.width / 2, playerPos.y, screenRect.yMax);
                    break;
            }
            // Pushes the point outward from the player, past the edge: a player at (0,0,0), a left
            // midpoint of (-30,0,0) and a distance of 10 give (-40,0,0).
            spawnCenter += (spawnCenter - playerPos).normalized * _distanceFromScreenEdge;
            
            Vector3 initialSpawnDir = (playerPos - spawnCenter).normalized;
            
            // Formation.Positions must have at least as many entries as Spawn. Planes spawn from
            // the last index down, one per frame because of the yield.
            for (int i = sequence.Spawn.Count - 1; i >= 0; i--)
            {
                //rotate wave formation positions to spawnDir, z axis is headed to player
                Vector3 spawnPos = spawnCenter + Quaternion.LookRotation(initialSpawnDir, Vector3.up) * sequence.Formation.Positions[i];
                // Every plane in the wave faces the same way, from the wave center toward the
                // player position read when the coroutine began.
                Vector3 spawnDir = playerPos - spawnCenter;

                GameObject spawnPrefab = sequence.Spawn[i];
                GameObject ace = null;
                IPlaneAIView planeView = spawnPrefab.GetComponent<IPlaneAIView>();
                Actors.AI.AceReferences aceRefs = spawnPrefab.GetComponent<Actors.AI.AceReferences>();
                
                if (planeView != null || aceRefs != null)
                {
                    GameObject redAce = null, blackAce = null;
                    if (planeView != null)
                    {
                        redAce = planeView.RedAce;
                        blackAce = planeView.BlackAce;
                    }
                    // Ace prefabs from the plane view take priority; if either of them is missing,
                    // both are replaced by the AceReferences pair.
                    if (aceRefs != null)
                    {
                        if (redAce == null || blackAce == null)
                        {
                            redAce = aceRefs.RedAce;
                            blackAce = aceRefs.BlackAce;
                        }
                    }

                    ace = GetSpawnPrefab(spawnPrefab, redAce, blackAce);
                }
                
                // A null result, such as an unset ace prefab, keeps the plain prefab.
                if (ace != null)
                    spawnPrefab = ace;
                
                Instantiate(spawnPrefab, spawnPos, Quaternion.LookRotation(spawnDir.normalized, Vector3.up));
                
                yield return null;
            }
        } 
        
        /// <summary>
        /// Returns the red ace whenever the red check passes, the black ace when only the black
        /// check passes, and otherwise the given prefab.
        /// </summary>
        public GameObject GetSpawnPrefab(GameObject prefab, GameObject redAce, GameObject blackAce)
        {
            GameObject prefabToSpawn = prefab.gameObject;
            bool spawnBlack = AceManager.instance.ShouldISpawnBlack(GameView.Instance.LevelView.CurrentLayer);
            bool spawnRed = AceManager.instance.ShouldISpawnRed(GameView.Instance.LevelView.CurrentLayer);
            if (spawnBlack && spawnRed)
            {
                prefabToSpawn = redAce;
            }
            else if (spawnBlack)
            {
                prefabToSpawn = blackAce;
            }
            if (spawnRed)
                prefabToSpawn = redAce;

            return prefabToSpawn;
        }
    }

    /// <summary>
    /// Asset listing the local offsets of a wave; SpawnSequence rotates them so that local +z
    /// points at the player, then adds them to the wave center.
    /// </summary>
    [CreateAssetMenu(menuName = "☼ Evdarel/ActionAI/Formation", fileName = "Formation")]
    public class WaveFormation : ScriptableObject
    {
        public List<Vector3> Positions = new List<Vector3>();
    }
}
