/*
 * Keeps a salp trailing the one before it at a fixed spacing, forming a chain. BeSlave and BeFree
 * start and stop the late-update step, and a salp with no Prev hands control to
 * BoidSalpChain.BecomeHead.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Boid.Behaviors.SecondaryFishes
{
    /// <summary>
    /// Brings salps into a linked-list like structure
    /// </summary>
    public class SalpChain : MonoListener
    {
        public SalpChain Head { get; set; }
        public SalpChain Prev { get; set; }
        public SalpChain Last { get; set; }
        public Transform SalpTransform { get; set; }

        private BoidSalpChain _salpChainLogic;
        private float _salpSize;

        [UsedImplicitly]
        private void Awake()
        {
            SalpTransform = transform;
            // Half the length of the collider bounds' diagonal; bounds of size (2, 2, 1) give 3 /
            // 2 = 1.5.
            _salpSize = GetComponent<Collider>().bounds.size.magnitude / 2;
            _salpChainLogic = GetComponent<BoidSalpChain>();
        }

        /// <summary>
        /// Call when swim behavior was set
        /// </summary>
        public void BeSlave()
        {
            RegisterLateUpdate();
        }

        public void BeFree()
        {
            UnregisterLateUpdate();
        }

        public override void OnLateUpdate()
        {
            if (Prev == null)
            {
                _salpChainLogic.BecomeHead();
                return;
            }

            // Places this salp on the line from Prev through its current position, exactly
            // _salpSize from Prev, so it follows without switching sides.
            var direction = (SalpTransform.position - Prev.SalpTransform.position).normalized;
            SalpTransform.position = Prev.SalpTransform.position + direction * _salpSize;
        }
    }
}
