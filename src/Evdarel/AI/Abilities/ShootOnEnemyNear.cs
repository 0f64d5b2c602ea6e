/*
 * Fires a ring of pooled shots once the cooldown has passed and a non-friendly sky actor is within
 * range. The timer resets only when an enemy is found, and then one shot per direction is spawned
 * at evenly spaced yaw angles, each given this actor as owner and the set damage.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    public class ShootOnEnemyNear : MonoListener
    {
        [SerializeField] float _attackRadius = 10f;
        [SerializeField] float _cooldown = 3f;
        [SerializeField] float _damage = 3f;
        [SerializeField] GameObject _shotPrefab;
        [SerializeField] int _numberDirections = 8;
        [SerializeField] LayerMask _enemyLayers;

        Transform _transform;
        ISkyActorView _skyActor;
        float _timer;
        float _rotationStep;

        [UsedImplicitly]
        void Awake()
        {
            _transform = transform;
            _skyActor = GetComponent<ISkyActorView>();
            // Computed once, so later changes to _numberDirections keep the old spacing; 8
            // directions give 45° steps from 0 to 315.
            _rotationStep = 360f / _numberDirections;
        }

        void OnEnable()
        {
            RegisterUpdate();
        }

        void OnDisable()
        {
            UnregisterUpdate();
        }

        public override void OnUpdate()
        {
            _timer += Time.deltaTime;

            if (_timer < _cooldown)
            {
                return;
            }

            bool hasEnemy = false;
            var colliders = Physics.OverlapSphere(_transform.position, _attackRadius, _enemyLayers,
                QueryTriggerInteraction.Ignore);
                
            foreach (var c in colliders)
            {
                var skyActor = c.GetComponent<ISkyActorView>();
                if (skyActor != null && !GameView.Instance.FractionMatrix.CheckForFriend(_skyActor.ActorType, skyActor.ActorType))
                {
                    hasEnemy = true;
                    break;
                }
            }

            // Without an enemy the timer keeps growing, so once past the cooldown the sphere query
            // runs every update until an enemy appears.
            if (!hasEnemy)
            {
                return;
            }
        
            _timer = 0f;

            for (int i = 0; i < _numberDirections; ++i)
            {
                var rotation = Quaternion.Euler(0, i * _rotationStep, 0);
                var shotObject = GameView.Instance.GetObjectFromPool(_shotPrefab, _transform.position, rotation);
                // A missing pooled object or shot component ends the whole volley, not just that
                // direction.
                if (shotObject == null)
                    break;

                var shot = shotObject.GetComponent<IShotView>();
                if (shot == null)
                    break;

                shot.SetOwner(_skyActor);
                shot.Damage = _damage;
            }
        }
    }
}
