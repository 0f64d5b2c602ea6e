/*
 * Drives a sonar trigger that lives under a pooled particle object. Pool activation resets its
 * scale, hit tracking and timer, and registers it for updates. Each unpaused update grows and
 * moves it from start to animation values over _animationTime, stops the pool after SonarTime, and
 * frees colliders whose cooldown has passed. OnTriggerStay hits a collider at most once per
 * cooldown window, either slowing its body or pushing it away, and passes damage to its
 * ISkyActorView with Source as the attacker.
 */
using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Particles;
using UnityEngine;

namespace WhaleAbilities
{
    public class SonarCollision : MonoListener
    {
        [SerializeField] 
        private float _cooldownTime = .4f;
        [SerializeField]
        private float _animationTime = 1f;
        [SerializeField]
        private Vector3 _startOffset = new Vector3(0, 25f, 0f);
        [SerializeField]
        private Vector3 _animationOffset = new Vector3(0, 25f, 35f);
        [SerializeField]
        private Vector3 _startScale = new Vector3(1, 1, 100);
        [SerializeField]
        private Vector3 _animationScale = new Vector3(50, 50, 100);
        
        public ForceMode ForceMode = ForceMode.Impulse;
        public float ForceStrength = 20;
        public float DamagePerCollision = 4;
        public bool SlowDownEnemy = true;
        public float SonarTime = 2;
        
        //Relative damage
        [Header("Relative Damage Settings")]
        public bool RelativeDamage;
        public int MinDamage;
        public int MaxDamage;
        public int MaxDamageRadius;
        public ISkyActorView Source;
        ParticlePoolObject _particlePool;

        /// <summary>
        /// `_cooldown` holds colliders already hit. `_hitTimes` records them in hit order, and
        /// because `_timer` only grows, that order is sorted, so expiry can always dequeue from the
        /// front.
        /// </summary>
        readonly HashSet<Collider> _cooldown = new HashSet<Collider>();
        readonly Queue<ActorTriggerTimes> _hitTimes = new Queue<ActorTriggerTimes>();
        private float _timer;

        private void Awake() {
            _particlePool = GetComponentInParent<ParticlePoolObject>();
            // The pool's events, not Unity enable or disable, start and stop this component's
            // updates.
            _particlePool.OnActivate += Activate;
            _particlePool.OnDeactivate += Deactivate;
        }
        
        void Activate() {
            transform.localScale = _startScale;
            _cooldown.Clear();
            _hitTimes.Clear();
            _timer = 0;
            RegisterUpdate();
        }
        void Deactivate() {
            UnregisterUpdate();
            transform.localScale = Vector3.zero;
        }
        
        void OnTriggerStay(Collider other) {
            // HashSet.Add returns false for a collider still in cooldown, so it is skipped.
            if (!_cooldown.Add(other)) {
                return;
            }
            _hitTimes.Enqueue(new ActorTriggerTimes() {Actor = other, TriggerTime = _timer});

            var rb = other.GetComponent<Rigidbody>();
            if (rb != null) {
                var enemyPos = other.transform.position;
                var skyActorView = other.GetComponentInParent<ISkyActorView>();

                // The slowdown branch cuts velocity to 20% and damages at any distance; the radius
                // limit applies only in the push branch.
                if (SlowDownEnemy) {
                    rb.velocity *= 0.2f;
                    if (skyActorView != null) skyActorView.GotAttackedBy(Source, GetDamage(enemyPos), false);
                } else {
                    //Don't affect too far away enemies
                    if (RelativeDamage) {
                        var distance = Vector3.Distance(enemyPos, transform.position);
                        if (distance > MaxDamageRadius) return;
                    }
                    
                    //Just apply force
                    var forceDir = other.transform.position - transform.position;
                    
                    // The direction is not normalized and is scaled by mass, so farther bodies get
                    // a larger force: an offset of 10 units, strength 20 and mass 2 gives
                    // magnitude 400.
                    rb.AddForce(forceDir * ForceStrength * rb.mass, ForceMode);
                    
                    if (skyActorView != null) skyActorView.GotAttackedBy(Source, GetDamage(enemyPos), false);
                }
            }
        }
        public override void OnUpdate() {
            if (GameView.Instance.Paused) return;
            
            _timer += Time.deltaTime;
            // The pool is told to stop once the timer passes SonarTime; `_timer` is reset only by
            // Activate.
            if (_timer > SonarTime) {
                _particlePool.StopEmitDeactivate();
                return;
            }

            // Vector3.Lerp clamps t to 0..1, so with the defaults (1 s animation, SonarTime 2) the
            // sonar holds its final size for the second second.
            var position = Vector3.Lerp(_startOffset, _animationOffset, _timer / _animationTime);
            var scale = Vector3.Lerp(_startScale, _animationScale, _timer / _animationTime);
            transform.localPosition = position;
            transform.localScale = scale;
            
            // A collider hit at 0.3 with cooldown 0.4 is released once `_timer` reaches 0.7, and
            // can be hit again on a later OnTriggerStay.
            while (_hitTimes.Any() && _hitTimes.Peek().TriggerTime + _cooldownTime <= _timer) {
                var dequeue = _hitTimes.Dequeue();
                _cooldown.Remove(dequeue.Actor);
            }
        }
        
        private float GetDamage(Vector3 collisionPos)
        {
            if (!RelativeDamage) return DamagePerCollision;

            //Relativ distance
            var relativeDistance = Vector3.Distance(collisionPos, transform.position);
            // InverseLerp clamps, so damage grows with distance from MinDamage at the centre to
            // MaxDamage at the radius and beyond. For example, Min 2, Max 10, radius 20 and
            // distance 5 give t = 0.25, so damage is 4.
            var t = Mathf.InverseLerp(0, MaxDamageRadius, relativeDistance);
            var amount = Mathf.Round(Mathf.Lerp(MinDamage, MaxDamage, t));
            return amount;
        }

        private struct ActorTriggerTimes
        {
            public Collider Actor;
            public float TriggerTime;
        }
    }
}
