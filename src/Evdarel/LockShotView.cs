/*
 * Steers a shot every frame update, while unpaused and active, toward a target set through the
 * write-only target property. It registers for updates before base Awake runs.
 */
using UnityEngine;

namespace Evdarel
{
    public sealed class LockShotView : ShotView<LockShotModel, LockShotController>
    {
        
        private Transform _target;
        public Transform target
        {
            set { _target = value; }
        }

        public override void Awake()
        {
            RegisterUpdate();
            base.Awake();
        }

        public override void OnUpdate()
        {
            if (GameView.Instance.Paused || !gameObject.activeInHierarchy)
                return;

            if (_target != null)
                Controller.SeekTarget(transform, _target);
        }


    }
}
