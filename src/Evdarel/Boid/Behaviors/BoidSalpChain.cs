/*
 * Lets boids link into chains by attaching behind one another. Each node is a SalpChain component
 * linked through Prev, with Head and Last naming the chain's first and final nodes. A free boid
 * steers toward the first eligible boid or chain tail in range and joins once it is within
 * MergeRadius. An attached boid's own controller is paused, while a head keeps steering and turns
 * away from obstacles. _updateState holds the update steps for the boid's current role.
 */
namespace Evdarel.Boid.Behaviors {
    using System;
    using System.Linq;

    using Evdarel.Boid;
    using Evdarel.Boid.Behaviors.SecondaryFishes;
    using Evdarel.Interfaces;

    using JetBrains.Annotations;

    using UnityEngine;

    public class BoidSalpChain : BaseBehaviorView<BoidSalpChainModel, BaseController<BoidSalpChainModel>> {
        /// <summary>
        /// This holds LookToAttach alone while the boid is free, adds HeadUpdate while it is a
        /// head, and is null once it is attached behind another node.
        /// </summary>
        Action _updateState;
        Transform _transform;
        float _mergeRadiusSqr;

        SalpChain _chain;

        /// <summary>
        /// MergeRadius is squared once so range checks can compare squared magnitudes; the default
        /// of 5 gives 25.
        /// </summary>
        [UsedImplicitly]
        public override void Awake() {
            _transform = transform;
            _updateState = LookToAttach;
            _mergeRadiusSqr = Model.MergeRadius * Model.MergeRadius;
        }

        /// <summary>
        /// When a node with a predecessor is destroyed, every node before it gets Last set to that
        /// predecessor, so the chain now ends there.
        /// </summary>
        [UsedImplicitly]
        public override void OnDestroy() {
            base.OnDestroy();
            if (_chain == null || _chain.Prev == null) return;
            for (var s = _chain.Prev; s != null; s = s.Prev) s.Last = _chain.Prev;
        }

        public override void OnUpdateBoid() {
            _updateState?.Invoke();
        }

        /// <summary>
        /// Cuts this node from its predecessor and makes it head of the rest of its chain. Prev is
        /// cleared first so the walk from Last stops at this node. The controller is then resumed,
        /// and both attaching and obstacle steering run.
        /// </summary>
        public void BecomeHead() {
            _chain.Prev = null;
            _chain.Head = _chain;
            for (var s = _chain.Last; s != null; s = s.Prev) s.Head = _chain;
            _updateState = LookToAttach;
            _updateState += HeadUpdate;
            _chain.BeFree();
            boidCtrl.onResume();
            boidCtrl.enabled = true;
        }

        void LookToAttach() {
            // A candidate needs a BoidSalpChain. Once this boid is in a chain, the candidate must
            // also be in a chain with a different head, so a chain never attaches to itself.
            var target = boidCtrl.GetBoidsInRange()
                .FirstOrDefault(
                    s => {
                        if (!s.GameObject.GetComponent<BoidSalpChain>()) return false;
                        if (_chain == null) return true;
                        var c = s.GameObject.GetComponent<SalpChain>();
                        return c != null && c.Head != _chain;
                    });
            if (target == null) return;
            var chainTarget = target;
            var tc = target.GameObject.GetComponent<SalpChain>();
            // For a chain target, the boid aims at that chain's tail node rather than at the boid
            // it found.
            if (tc != null) chainTarget = tc.Last.GetComponent<IBoid>();
            var dir = chainTarget.position - _transform.position;
            // Out of range, the boid only turns toward the target (else branch).
            if (dir.sqrMagnitude < _mergeRadiusSqr) {
                _chain = gameObject.GetComponent<SalpChain>() ?? gameObject.AddComponent<SalpChain>();
                // When the target is a lone boid, this boid becomes head of a one-node chain. It
                // is slowed by AttachSlowdown and adds HeadUpdate while it keeps looking to
                // attach.
                if (tc == null) {
                    boidCtrl.Model.SpeedChangeAmplifier = Model.AttachSlowdown;
                    _chain.Head = _chain.Last = _chain;
                    _updateState += HeadUpdate;
                }
                else {
                    // To join another chain, the head is rewritten on every node of this segment
                    // from its tail back. The segment is then linked after the target's tail, and
                    // each target node's Last is moved to this segment's tail.
                    if (tc.Head != _chain.Head) {
                        _chain.Head = tc.Head;
                        var s = _chain.Last;
                        while (s != null) {
                            s.Head = tc.Head;
                            s = s.Prev;
                        }

                        // A node with no Last yet counts as its own tail.
                        _chain.Last = _chain.Last ?? _chain;
                        _chain.Prev = tc.Last;
                        s = tc.Last;
                        while (s != null) {
                            s.Last = _chain.Last;
                            s = s.Prev;
                        }

                        // The attached boid stops its own controller and update steps and becomes
                        // a slave node.
                        boidCtrl.enabled = false;
                        boidCtrl.onPause();
                        _updateState = null;
                        _chain.BeSlave();
                    }
                }
            }
            else boidCtrl.direction = dir.normalized;
        }

        /// <summary>
        /// Turns the head away from obstacles. Each try rotates the starting direction by a growing
        /// multiple of AvoidAngle until a 20-unit raycast is clear.
        /// </summary>
        void HeadUpdate() {
            // The mask holds only this object's own layer, and trigger colliders also count as
            // hits.
            var layer = 1 << gameObject.layer;
            var angle = Model.AvoidAngle;
            var oldDir = boidCtrl.direction;
            // With an AvoidAngle of 40 the tries are 40, 80 and so on up to 320 degrees. After 320
            // the angle reaches 360 and the loop ends even if the path is still blocked.
            while (Physics.Raycast(_transform.position,
                                   boidCtrl.direction,
                                   20,
                                   layer,
                                   QueryTriggerInteraction.Collide)
                && angle < 360) {
                boidCtrl.direction = Quaternion.Euler(0, angle, 0) * oldDir;
                angle += Model.AvoidAngle;
            }
        }
    }
}
