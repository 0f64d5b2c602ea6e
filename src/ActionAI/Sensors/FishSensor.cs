namespace ActionAI.Sensors {
    using System.Collections.Generic;
    using ActionAI.NCExtended;
    using Evdarel;
    using UnityEngine;
    
    /// <summary>
    /// Publishes to the blackboard the transforms of fish near this actor, optionally leaving out
    /// secondary species. Init must run first: it caches the actor transform and the manager, and
    /// binds the output list to the blackboard variable, and UpdateSensor returns early until
    /// _transform is set.
    /// </summary>
    public class FishSensor : AISensor {
        [SerializeField] [NCVariable(typeof(List<Transform>))] private string _fishes;
        [SerializeField] private float _radius = 100f;
        [SerializeField] private bool _ignoreSecondary = true;
        /// <summary>
        /// Bound to the blackboard once and rebuilt in place on every update, so the blackboard
        /// keeps holding the same list.
        /// </summary>
        private readonly List<Transform> _fishesTransforms = new List<Transform>();
        /// <summary>
        /// Reusable output list that is handed to the manager query.
        /// </summary>
        private readonly List<ISkyActorView> _visibleFishes = new List<ISkyActorView>();
        private ActorManager _manager;
        private Transform _transform;
        public override bool Updateable => true;

        public override void Init() {
            base.Init();
            
            _transform = Actor.GetComponent<Transform>();
            _manager = GameView.Instance.LevelView.ActorManager;
            Memory.GetVariable<List<Transform>>(_fishes).value = _fishesTransforms;
        }

        public override void UpdateSensor() {
            if (_transform == null) {
                return;
            }
            // Reads the results back from _visibleFishes after the query.
            _manager.GetNearFishesNonAlloc(_transform.position, _radius, _visibleFishes);

            var count = _visibleFishes.Count;
            _fishesTransforms.Clear();
            for (int i = 0; i < count; i++) {
                // Only actors whose FishAIView has IsSecondarySpecies set are skipped; actors
                // without a FishAIView are still added.
                if (_ignoreSecondary) {
                    var fish = _visibleFishes[i].myTransform.GetComponent<FishAIView>();
                    if (fish != null && fish.Model.IsSecondarySpecies) {
                        continue;
                    }
                }
                
                _fishesTransforms.Add(_visibleFishes[i].myTransform);    
            } 
        }
    }
}
