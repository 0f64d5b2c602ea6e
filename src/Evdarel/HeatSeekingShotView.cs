/*
 * Runs a missile that homes on nearby non-friendly actors. Each fixed step during level play, it
 * fills a cached list of candidates when that list is empty. With no target, it asks the
 * controller to pick one once the scan time has passed; with a target, it turns toward it before
 * the base step. Activate clears the target, and DestroyMe clears both the list and the target for
 * pooled reuse.
 */
using System.Collections.Generic;
using Actors.AI;
using UnityEngine;

namespace Evdarel
{
    public sealed class HeatSeekingShotView : ShotView<HeatSeekingShotModel, HeatSeekingShotController>
    {
        private GameView _gameView;
        private List<ISkyActorView> _nearActors = new List<ISkyActorView>();

        public override void Awake()
        {
            base.Awake();
            _gameView = GameView.Instance;
        }

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);
            Model.MissileTarget = null;
        }

        public override void OnFixedUpdate()
        {
            // Returning here also skips base.OnFixedUpdate while paused, disabled or outside LEVEL
            // state.
            if (_gameView.CurrentState != GameModel.State.LEVEL || _gameView.Paused || !enabled)
                return;

            // Refilled only when empty, because SeekTarget prunes destroyed entries from this same
            // list across steps. Actors friendly to the owner's type are dropped right after the
            // fill.
            if (_nearActors.Count <= 0)
            {
                _gameView.LevelView.ActorManager.GetNearActorsNonAlloc(transform.position, Model.seekingRange, Owner, _nearActors);
                _nearActors.RemoveAll(a => FractionMatrix.Instance.CheckForFriend(Owner.ActorType, a.ActorType));
            }

            if (Model.MissileTarget == null)
            {
                if (Time.time > Model.NextScanTime)
                    Controller.SeekTarget(_nearActors, transform, Time.time);
            }
            else
            {
                //update rotation
                transform.rotation = Controller.CalculateRotation(transform.position, Model.MissileTarget.position, transform.rotation);
            }
            base.OnFixedUpdate();
        }

        public override void DestroyMe()
        {
            // A disabled shot returns here without spawning smoke or running the base destroy.
            if (!enabled)
                return;

            _nearActors.Clear();
            Model.MissileTarget = null;

            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.MissileSmoke, transform.position);
            base.DestroyMe();
        }
    }
}
