/*
 * Radar is a lazily created singleton that, while enabled, rebuilds a shared list of target
 * transforms near the player and raises RadarRecalcEvent after each rebuild. A bit mask decides
 * which sources are scanned: ResetFilterMatrix picks the default for the mode, and
 * UpdateFilterMatrix can only add bits. EnableRadar supplies the actor manager the scans use,
 * registers the per-frame update and rebuilds at once; DisableRadar drops both. Receivers read the
 * list through GetTargets and may append to it, and every rebuild clears it again.
 */
using Evdarel.Items;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class Radar : NonMonoListener
    {
        private static Radar _instance;

        /// <summary>
        /// First access runs the constructor, which reads GameView.Instance for the player style,
        /// so GameView must already exist.
        /// </summary>
        public static Radar Instance => _instance ?? (_instance = new Radar());

        #region Filter/Flagging

        /// <summary>
        /// These are single-bit flags; ENEMY combines the four enemy bits.
        /// </summary>
        public enum RadarFilterMatrix
        {
            NONE = 0,
            PORTALS = 1 << 0,
            FIGHTERS = 1 << 1,
            WARMACHINES = 1 << 2,
            WHALES = 1 << 3,
            BOSSES = 1 << 4,
            FISHES = 1 << 5,
            TUTORIAL_GOALS = 1 << 6,
            HYPERFUEL = 1 << 7,
            ENEMY = FIGHTERS | WARMACHINES | WHALES | BOSSES,
        }
        private RadarFilterMatrix _filterMatrix;

        #endregion

        #region EventStuff

        public event EventHandler RadarRecalcEvent;

        #endregion

        private bool _isTutorial;
        public bool IsTutorial
        {
            get
            {
                return _isTutorial;
            }
            set
            {
                _isTutorial = value;
                // Tutorial mode doubles the scan radius to 500 instead of 250. A later
                // UpdateEnemyRadius call overrides this until IsTutorial is set again.
                EnemyRadius = value ? 500 : 250;
            }
        }

        public float EnemyRadius { get; private set; }

        private ActorManager actorManager;
        private List<Transform> filteredTargets;
        private RadarSender sender;
        private int recalcFrequency = 10;
        private int cnt = 0;

        private List<ISkyActorView> _enemies = new List<ISkyActorView>();
        private List<ISkyActorView> _fishes = new List<ISkyActorView>();

        Transform _playerTransform;

        public Radar()
        {
            IsTutorial = false;
            filteredTargets = new List<Transform>();
            // ResetFilterMatrix depends on IsTutorial, so it runs after IsTutorial is set.
            ResetFilterMatrix();
            EnemyRadius = 250;

            PortalManagerView.RegisterOnPortalChoose(onPortalChosen);
        }

        void onPortalChosen(Transform trans)
        {
            // Replaces the cached sender with the chosen portal's RadarSender, which Recalc uses
            // outside coop mode.
            sender = trans.gameObject.GetComponent<RadarSender>();
        }

        public override void OnLateUpdate()
        {
            // If the current mode has no player, there is no rebuild and no frame count this
            // frame.
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                if(GameView.Instance.LevelView == null || GameView.Instance.LevelView.Player0 == null)
                {
                    return;
                }
            }
            else
            {
                if (GameView.Instance.LevelView == null || GameView.Instance.LevelView.PlayerCoop == null)
                {
                    return;
                }
            }

            cnt++;
            // The player transform is cached on first use. Receivers append it to the shared list
            // while the player is off screen, and the list is then rebuilt every frame instead of
            // every recalcFrequency frames (10 by default, so frames 10, 20, and so on).
            bool containsPlayer = filteredTargets.Contains(_playerTransform ?? (_playerTransform = GameView.Instance.LevelView.PlayerTransform));
            if (cnt >= recalcFrequency || containsPlayer)
            {
                Recalc();
                cnt = 0;
            }
        }

        public void SetFrequency(int frequencyInFrames = 10)
        {
            recalcFrequency = frequencyInFrames;
        }


        private void Recalc()
        {
            _enemies.Clear();
            var pl = GameView.Instance.LevelView.Player0 as ISkyActorView;
            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
            {
                pl = GameView.Instance.LevelView.PlayerCoop;
            }
            // Enemies are only gathered when the BOSSES bit is present; setting ENEMY includes
            // that bit.
            if (FlagsHelper.IsSet(_filterMatrix, RadarFilterMatrix.BOSSES))
            {
                actorManager.GetNearPlanesNonAlloc(GameView.Instance.LevelView.PlayerTransform.position, EnemyRadius, pl, _enemies, false);
            }

            // Rebuilds from scratch, which also drops any transform a receiver appended after the
            // previous rebuild.
            filteredTargets.Clear();
            int count = _enemies.Count;
            for (int i = 0; i < count; i++)
            {
                filteredTargets.Add(_enemies[i].myTransform);
            }

            _fishes.Clear();
            if (FlagsHelper.IsSet(_filterMatrix, RadarFilterMatrix.FISHES))
            {
                actorManager.GetNearFishesNonAlloc(GameView.Instance.LevelView.PlayerTransform.position, EnemyRadius, _fishes);
                count = _fishes.Count;
                for (int i = 0; i < count; i++)
                {
                    filteredTargets.Add(_fishes[i].myTransform);
                }
            }

            if (FlagsHelper.IsSet(_filterMatrix, RadarFilterMatrix.TUTORIAL_GOALS))
            {
                var tutorialGoals = TutorialController.Instance.TutorialGoals;
                count = tutorialGoals.Count;
                for (int i = 0; i < count; i++)
                {
                    filteredTargets.Add(tutorialGoals[i]);
                }
            }

            // Hyper-fuel pickups only count in coop mode, and empty slots in Level.HyperFuels are
            // skipped.
            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP 
                && FlagsHelper.IsSet(_filterMatrix, RadarFilterMatrix.HYPERFUEL))
            {
                PickupView[] hyperFuels = Level.HyperFuels;
                count = hyperFuels.Length;
                for(int i = 0; i < count; i++)
                {
                    if(hyperFuels[i] == null)
                    {
                        continue;
                    }
                    filteredTargets.Add(hyperFuels[i].transform);
                }    
            }

            // Outside coop, the portal sender is added whenever the player is within senderReach,
            // whatever the filter bits. Squared lengths are compared; for example, a reach of 350
            // means sqrMagnitude below 122500.
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP && !ReferenceEquals(sender, null))
            {
                float diff = (GameView.Instance.LevelView.PlayerTransform.position - sender.transform.position).sqrMagnitude;
                if (diff < sender.senderReach * sender.senderReach)
                {
                    filteredTargets.Add(sender.transform);
                }
            }

            // Raised with null event args after every rebuild, including the one inside
            // EnableRadar.
            if (RadarRecalcEvent != null)
            {
                RadarRecalcEvent(this, null);
            }
        }

        /// <summary>
        /// you MUST to call DisableRadar when you dont need this component anymore, otherwise you have a memoryleak
        /// </summary>
        public void EnableRadar()
        {
            // The actor manager is taken from the level on the first enable after a disable;
            // Recalc calls it when BOSSES or FISHES is set.
            if (actorManager == null)
            {
                actorManager = GameView.Instance.LevelView.ActorManager;
            }

            RegisterLateUpdate();

            // Rebuilds immediately, so subscribers added before this call receive a first list at
            // once.
            Recalc();
        }

        /// <summary>
        /// Important to unregister all references so the GC can do stuff
        /// </summary>
        public void DisableRadar()
        {
            UnregisterLateUpdate();

            actorManager = null;
        }

        /// <summary>
        /// Resets the Flagging System to default
        /// Modes:
        /// 		isTutorial = None
        /// 	coop = HyperFuel, otherwise Portals
        /// Call this always after Launch/Dive!
        /// </summary>
        public void ResetFilterMatrix()
        {
            if (!IsTutorial)
            {
                if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
                {
                    _filterMatrix = RadarFilterMatrix.HYPERFUEL;
                }
                else
                {
                    _filterMatrix = RadarFilterMatrix.PORTALS;
                }
            }
            else
            {
                _filterMatrix = RadarFilterMatrix.NONE;
            }

        }

        /// <summary>
        /// Update the internal FilterMatrix
        /// </summary>
        /// <param name="bitmask">flags to add to the current filter</param>
        public void UpdateFilterMatrix(RadarFilterMatrix bitmask)
        {
            // ORs the bits in; only ResetFilterMatrix clears them.
            FlagsHelper.Set(ref _filterMatrix, bitmask);
        }

        public void UpdateEnemyRadius(float r)
        {
            EnemyRadius = r;
        }

        public RadarFilterMatrix GetFilterMatrix()
        {
            return _filterMatrix;
        }

        /// <summary>
        /// this is the frequently updated list of filtered targets
        /// </summary>
        /// <returns>must be already filtered targets!</returns>
        public List<Transform> GetTargets()
        {
            // Returns the live list, not a copy, so receivers hold and modify this same instance.
            return filteredTargets;
        }

    }
}
