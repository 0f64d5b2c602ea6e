/*
 * Listens to the attack sensor and the bump sensor among the actor's children; both feed the same
 * handler. When the newest attacker appears in the reported history at least _hitsToHelp times,
 * the handler asks the game's help station to send a helper, chosen at random, against that
 * attacker. Once _helpTimes requests have gone through, the handler is detached from both sensors.
 */
using System.Collections.ObjectModel;
using System.Linq;
using ActionAI.Sensors;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;
using Util = CydaNix.Util;

namespace Actors.AI
{
    /// <summary>
    /// NPCs , die Hilfefunktion benötigen.
    /// </summary>
    public class HelpRequesterHitCount : MonoBehaviour
    {
        [SerializeField]
        private int _hitsToHelp = 5;
        [SerializeField]
        private int _helpTimes = 1;
        /// <summary>
        /// Counts only granted requests; denied ones do not add to it.
        /// </summary>
        private int _helpedTimes;

        [SerializeField]
        private bool _playerHitsOnly;
        [SerializeField]
        private Transform[] _helpers;
        private Evdarel.ISkyActorView _actor;
        private AttackedBySensor _attackSensor;
        private HitByActorSensor _hitSensor;

        /// <summary>
        /// Options for game mode does not allow to request help.
        /// </summary>
        public bool CanRequestHelp => GameModeSettings.Current.AllowHelpRequests;

        public int HitsToHelp => _hitsToHelp;

        [UsedImplicitly]
        private void Start()
        {
            _actor = GetComponent<Evdarel.ISkyActorView>();
            _attackSensor = GetComponentInChildren<AttackedBySensor>();
            if (_attackSensor != null)
            {
                _attackSensor.OnHitHistoryUpdated += CheckIfNeedHelp;
            }

            _hitSensor = GetComponentInChildren<HitByActorSensor>();

            if (_hitSensor != null)
            {
                _hitSensor.OnBumpHistoryUpdated += CheckIfNeedHelp;
            }
        }

        private void CheckIfNeedHelp(object sender, EventArgs<Transform, ReadOnlyCollection<Transform>> e)
        {
            var last = e.Value;
            // An empty newest hit is ignored, and when _playerHitsOnly is set only objects tagged
            // Player count.
            if (last == null || (_playerHitsOnly && !last.CompareTag("Player")))
            {
                return;
            }
            
            var list = e.Value2;
            // Counts the newest attacker across the whole history: with [A,B,A,A,C,A] and A
            // newest, the result is 4, one short of the default threshold of 5.
            var hits = list.Count(a => a == last);
            // Older entries stay in the count, so each later hit by the same attacker passes again
            // until the request limit detaches the handler.
            if (hits >= _hitsToHelp)
            {
                RequestHelp(last);
            }
        }

        private void RequestHelp(Component last)
        {
            // When the game mode forbids help, the request is skipped and does not count toward
            // _helpTimes.
            if (!CanRequestHelp)
            {
                return;
            }
            
            GameView.Instance.HelpStation.RequestHelp(Helpers[Util.RealRandom.Next(0, _helpers.Length)], _actor,
                last.GetComponent<Evdarel.ISkyActorView>());

            _helpedTimes++;
            // With the default _helpTimes of 1, the first granted request already detaches both
            // handlers.
            if (_helpedTimes >= _helpTimes)
            {
                if (_attackSensor != null)
                {
                    _attackSensor.OnHitHistoryUpdated -= CheckIfNeedHelp;
                }
                if (_hitSensor != null)
                {
                    _hitSensor.OnBumpHistoryUpdated -= CheckIfNeedHelp;
                }
            }
        }

        /// <summary>
        /// A new read-only wrapper over the array is built on every access.
        /// </summary>
        public ReadOnlyCollection<Transform> Helpers =>
            new ReadOnlyCollection<Transform>(_helpers);
    }
}
