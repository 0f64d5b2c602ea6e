/*
 * Moves one fish boid every fixed step and runs its attached behaviors on a timed coroutine.
 * Behavior components register callbacks into two events: _behaviors is invoked once per
 * Model.TickInterval by UpdateBoid, and _boidFixedUpdate is invoked at the end of each movement
 * step. Behaviors steer by writing Model.Direction, Speed and the rotation and speed-range fields,
 * and OnFixedUpdate turns these into forward translation and a lerped rotation. onPause and
 * onResume start and stop the coroutine and animator through Model.UpdateCicleRunning, driven both
 * by the Pausable events and by distance to the camera. AllFlockers holds the same-type neighbours
 * collected in Start, and the range and average queries prune destroyed entries from it as they
 * go.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Evdarel.Boid.Behaviors;
using Evdarel.Interfaces;
using UnityEngine;
using Utils.Behaviours;


namespace Evdarel
{
    // Boid implementation to manage the boid
    // Other posibilites: Give movement functions to seperate classes, that would extends the boid, and change the behaviour by replacing the
    // movement class. (In state design pattern) For example class Flee, or Chase
    public class AIBoidView : BaseView<AIBoidModel, AIBoidController>, IBoid
    {
        /// <summary>
        /// Same-type neighbours collected in Start; merge behaviors append to it, and destroyed
        /// entries are removed lazily by GetBoidsInRange and GetAvrgPosOfAllFlockers.
        /// </summary>
        [HideInInspector] public List<IBoid> AllFlockers;
        /// <summary>
        /// Forward speed in units per second, applied by Translate in OnFixedUpdate; it starts at
        /// CurrSpeedRange.x.
        /// </summary>
        [HideInInspector] public float       Speed;

        private Animator       _fishAnimator;
        /// <summary>
        /// Clamp bounds for Speed, rebuilt on every moving fixed step from CurrSpeedRange and
        /// DefaultSpeed.
        /// </summary>
        private Vector2        _actualSpeedRange;
        private GameView       _gameView;
        private GameController _gameController;
        private LevelController _levelController;
        private Transform      _transform;
        private FishAIView     _fishView;

        public float ExternalSpeed
        {
            get { return Speed; }
            set { Speed = value; }
        }

        public ISkyActorView SkyActorView => GetComponent<ISkyActorView>();

        /// <summary>
        /// Writes set the target heading that OnFixedUpdate rotates the transform toward; they do
        /// not turn the fish immediately.
        /// </summary>
        public Vector3 direction
        {
            get { return Model.Direction; }
            set { Model.Direction = value; }
        }

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        public Vector3 forward => transform.forward;

        public int type => Model.Type;

        //handle unity destroy fake null
        public bool isDestroyed()
        {
            return this == null;
        }

        public bool IsActive()
        {
            // Reports whether the behavior coroutine is running, not whether the GameObject is
            // enabled.
            return Model.UpdateCicleRunning;
        }

        public IBoidBehavior getBehavior(Type behavior)
        {
            // Destroyed views and types that do not implement IBoidBehavior give null instead of a
            // component lookup.
            if(this == null)
            {
                return null;
            }
            if(!typeof(IBoidBehavior).IsAssignableFrom(behavior))
            {
                return null;
            }

            return GetComponent(behavior) as IBoidBehavior;
        }

        public GameObject GameObject => this != null ? gameObject : null;

        public bool CanBeHarpooned => Model.CanBeHarpooned;

        // Unity method, called after all objects are initialize. good for searching objects which are NOT childs
        // from the gameObject this script is attached to.
        // So we do not have a cross dependency!
        public override void Awake()
        {
            base.Awake();

            _transform        = transform;
            // Until Start calls ResetSpeed, the clamp bounds begin at the default speed range.
            _actualSpeedRange = Model.DefaultSpeed;
            _fishAnimator     = GetComponentInChildren<Animator>();
            _fishView         = GetComponent<FishAIView>();
            // GameView.Instance and its LevelView must already exist when Awake runs, because both
            // controllers are cached from them here.
            _gameView         = GameView.Instance;
            _gameController   = _gameView.Controller;
            _levelController  = _gameView.LevelView.Controller;
        }

        private void OnEnable()
        {
            Pausable.OnPause  += onPause;
            Pausable.OnResume += onResume;
            RegisterFixedUpdate();
        }

        private void OnDisable()
        {
            Pausable.OnPause  -= onPause;
            Pausable.OnResume -= onResume;
            UnregisterFixedUpdate();
            // Stopping the coroutine here means the next onResume after re-enabling starts exactly
            // one UpdateBoid.
            onPause();
        }

        public void onPause()
        {
            // The flag check makes repeated pauses no-ops; StopAllCoroutines also ends any other
            // coroutine running on this component.
            if(Model.UpdateCicleRunning)
            {
                if(_fishAnimator != null)
                {
                    _fishAnimator.enabled = false;
                }
                Model.UpdateCicleRunning = false;
                StopAllCoroutines();
            }
        }

        public void onResume()
        {
            // OnFixedUpdate calls this every in-range step, so this check is what keeps a single
            // UpdateBoid coroutine alive.
            if(!Model.UpdateCicleRunning)
            {
                if(_fishAnimator != null)
                {
                    _fishAnimator.enabled = true;
                }
                Model.UpdateCicleRunning = true;
                StartCoroutine(UpdateBoid());
            }
        }

        //check for all IBoids
        public List<IBoid> GetAllIBoids(float range)
        {
            List<IBoid> iBoids      = new List<IBoid>();
            // Only objects with colliders are found; every IBoid hit is returned regardless of
            // type, including this boid when its own collider overlaps.
            var         boidsInRage = Physics.OverlapSphere(transform.position, range);
            for(var i = 0; i < boidsInRage.Length; i++)
            {
                if(boidsInRage[i].gameObject.GetComponent<IBoid>() != null)
                {
                    iBoids.Add(boidsInRage[i].gameObject.GetComponent<IBoid>());
                }
            }
            return iBoids;
        }

        // Unity method, called before any update method is called. here we are searching objects, which are no children of
        // the gameObject we attached this script to
        protected void Start()
        {
            // Starting with the current facing means the first rotation lerp does not turn the
            // fish.
            Model.Direction = _transform.forward;

            // add all flockers to lists
            AllFlockers  = _gameView.LevelView.ActorManager.Fishes.Where(x => x != null).Select(x => x.gameObject.GetComponent<IBoid>()).Where(x => x != null).Where(x => Vector3.Distance(_transform.position, x.position) <= Model.InitCollectRange).Where(x => x.type == Model.Type).ToList();

            ResetRotationSpeed(); 
            ResetSpeed();

            // ResetSpeed just above makes this the default minimum speed.
            Speed = Model.CurrSpeedRange.x;

            onResume();

            _fishAnimator = GetComponentInChildren<Animator>();
            if(_fishAnimator != null)
            {
                // The animator's starting speed becomes the lower clamp bound for animation speed
                // in OnFixedUpdate.
                Model.InitAnimSpeed = _fishAnimator.speed;
            }
        }

        event Action _behaviors;
        event Action _boidFixedUpdate;

        public override void OnFixedUpdate()
        {
            // While globally paused or hooked, nothing moves and the coroutine state is left as it
            // is.
            if(_gameController.Paused || _fishView.IsHooked)
            {
                return;
            }
            
            // The threshold is compared with a squared planar distance, so it is in squared units;
            // boids beyond it stop ticking unless AlwaysProcess is set.
            if(!Model.AlwaysProcess && _levelController.GetPlanarSquareDistanceToCam(_transform.position) > 33025)
            {
                onPause();
                return;
            }
            onResume();
            // check if we have somewhere to go
            if(!Model.DoesMove)
            {
                return;
            }

            // Moves along local z; for example Speed 5 with a 0.02 s step moves 0.1 units.
            _transform.Translate(0, 0, Speed * Time.fixedDeltaTime);

            // For example Speed 6 and DefaultSpeed.x 3 give 2, which is then clamped between
            // InitAnimSpeed and MaxAnimSpeed.
            float animSpeed = Speed / Model.DefaultSpeed.x;
            if(_fishAnimator != null)
            {
                _fishAnimator.speed = Mathf.Clamp(animSpeed, Model.InitAnimSpeed, Model.MaxAnimSpeed);
            }
            // Near-zero directions are skipped, which keeps LookRotation from receiving a
            // degenerate vector; a lerp factor of 1 or more snaps straight to the heading.
            if(Model.Direction.sqrMagnitude > 0.01f && Model.DoesChangeDir) //look towards dir
            {
                _transform.rotation = Quaternion.Lerp(_transform.rotation, Quaternion.LookRotation(Model.Direction, Vector3.up), Model.CurrRotSpeed * Time.fixedDeltaTime);
            }

            // if we are going somewhere always reset the speed towards the max speed we can go. This is the normal go mode of the fishes.
            // otherwise slowly reduce the speed
            if(Model.DoesChangeDir) //increase speed
            {
                // When Speed lies outside CurrSpeedRange, that bound falls back to the default so
                // speed eases in instead of snapping; with CurrSpeedRange (8,12), DefaultSpeed
                // (3,6) and Speed 5, the bounds become (3,12).
                if(Speed < Model.CurrSpeedRange.x)
                {
                    _actualSpeedRange.x = Model.DefaultSpeed.x;
                } else
                {
                    _actualSpeedRange.x = Model.CurrSpeedRange.x;
                }

                if(Speed > Model.CurrSpeedRange.y)
                {
                    _actualSpeedRange.y = Model.DefaultSpeed.y;
                } else
                {
                    _actualSpeedRange.y = Model.CurrSpeedRange.y;
                }

                Speed = Mathf.Clamp(Speed + Model.SpeedChange * Model.SpeedChangeAmplifier * Time.fixedDeltaTime, _actualSpeedRange.x, _actualSpeedRange.y);
            } else //reduce speed
            {
                // The decay is per fixed step, so it depends on the timestep: after 100 steps,
                // speed is about 37% of its starting value.
                Speed *= 0.99f;
            }

            // Fixed-step behavior callbacks run after movement, so they see this step's new
            // position.
            _boidFixedUpdate?.Invoke();
        }
        /// <summary>
        /// Loops until onPause stops it; WaitForSeconds uses scaled time between behavior ticks.
        /// </summary>
        private IEnumerator UpdateBoid()
        {
            while(true)
            {
                _behaviors?.Invoke();
                yield return new WaitForSeconds(Model.TickInterval);
            }
        }

        // Boid modifying methods
        public void TearDownBehaviours()
        {
            // Clears every registered callback; behaviors stay empty until they register again,
            // even though OnEnable re-registers the fixed update.
            _behaviors     = null;
            _boidFixedUpdate = null;
            UnregisterFixedUpdate();
            return;
        }
        public void RegisterBehaviorUpdate(Action action)
        {
            // Multicast add: registering the same delegate twice makes it run twice per tick.
            _behaviors += action;
        }

        public void RegisterBoidFixedUpdate(Action action)
        {
            _boidFixedUpdate += action;
        }

        // Modify speed
        // ----------------------------------

        // Reset rot speed
        public void ResetRotationSpeed()
        {
            // Undoes changes other behaviors make, such as the attack multiplier or the
            // obstacle-avoidance scaling of CurrRotSpeed.
            Model.CurrRotSpeed = Model.RotationSpeed;
        }

        // rest speed
        public void ResetSpeed()
        {
            Model.CurrSpeedRange = Model.DefaultSpeed;
        }

        // Reset speed multiplier
        public void ResetSpeedAmplifier()
        {
            Model.SpeedChangeAmplifier = 1f;
        }

        /// <summary>
        /// Reused buffer: each call overwrites the list returned by the previous call.
        /// </summary>
        private List<IBoid> _boidsInRange = new List<IBoid>();
        public List<IBoid> GetBoidsInRange()
        {
            _boidsInRange.Clear();
            var count = AllFlockers.Count;
            // Iterating backwards keeps RemoveAt from skipping the entry that shifts into the
            // removed slot.
            for(int i = count - 1; i >= 0; i--)
            {
                var otherBoid = AllFlockers[i];
                if(otherBoid.isDestroyed())
                {
                    AllFlockers.RemoveAt(i);
                    continue;
                }
                // Compares squared distances, so no square root is needed.
                if(Vector3.SqrMagnitude(transform.position - otherBoid.position) < Model.ScanRange * Model.ScanRange)
                    _boidsInRange.Add(otherBoid);
            }
            return _boidsInRange;
        }

        public Vector3 GetAvrgPosOfAllFlockers()
        {
            var position = Vector3.zero;
            for(int i = AllFlockers.Count - 1; i >= 0; i--)
            {
                var item = AllFlockers[i];
                if(item.isDestroyed())
                {
                    AllFlockers.RemoveAt(i);
                    continue;
                }
                position += item.position;
            }
            // If every flocker has been pruned, the division is by zero and yields non-finite
            // components.
            position /= AllFlockers.Count();
            return position;
        }
    }
}
