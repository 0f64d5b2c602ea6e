/*
 * Makes a boid flee from nearby threats and from shots, in a generic view that subclasses can
 * extend or drive as a state machine. Each boid update either advances a running flee through
 * OnFleeing or checks ShouldFlee and the player's distance before calling Flee. Flee speeds the
 * boid up, pauses random rotation and obstacle avoidance, turns it away with a random yaw and
 * limits swimming to flocking. OnFleeing restores these after FleeTime and holds a cooldown before
 * isFleeing clears, while fixed updates switch avoidance back on part way through. Listeners added
 * through RegisterOnFlee and RegisterOnTakeOn hear the start and the reset.
 */
using Assets.Scripts.Actors.OldAI.AIFlocking;
using Evdarel.Boid.Behaviors.SecondaryFishes;
using Evdarel.Interfaces;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [RequireComponent(typeof(BoidSwimView))]
    public class BoidFleeProxy<M, C> : BaseBehaviorView<M,C> where M : BoidFleeModel, new() where C : BoidFleeController<M>, new()
    {
        /// <summary>
        /// rndRot and obstacles may be missing and are null-checked before use; BoidSwimView is
        /// required by the class attribute.
        /// </summary>
        private BoidRandomRotationView rndRot;
        private BoidSwimView swimBehavior;
        private BoidObstacleAvoidanceView obstacles;

        /// <summary>
        /// Raised when a flee starts and when its visuals are reset; filled through RegisterOnFlee
        /// and RegisterOnTakeOn.
        /// </summary>
        private event System.Action _onFlee;
        private event System.Action _onTakeOn;

        /// <summary>
        /// Also read by other flockers' neighbour checks, and stays true through the cooldown, so
        /// Flee ignores new triggers until StopFleeing.
        /// </summary>
        internal bool isFleeing = false;
        
        protected float currFleeingTime = 0f;
        /// <summary>
        /// Physics time since the flee began; once it passes ObstacleAvoidDisTimer, obstacle
        /// avoidance is switched back on.
        /// </summary>
        private float currOATimer = 0f;
        private Vector3 fleeDirection = Vector3.zero;
        /// <summary>
        /// When set, Flee only raises the flee event and sets isFleeing, and OnFleeing skips
        /// restoring the sibling behaviours.
        /// </summary>
        protected bool actAsStateMachine;


        private Transform playerTransform;

        /// <summary>
        /// True during the cooldown phase between the end of the flee visuals and the moment a new
        /// flee may start.
        /// </summary>
        private bool _areFleeingVisualsReset;

        /// <summary>
        /// Replaces the swim behaviour's alignment weight with the flee model's Alignment while
        /// fleeing.
        /// </summary>
        private void SetFleeingFlockFactors()
        {
            swimBehavior.Model.alignmentF = Model.Alignment;
        }

        protected override void Start()
        {
            base.Start();
            
            rndRot = GetComponent<BoidRandomRotationView>();
            swimBehavior = GetComponent<BoidSwimView>();

            obstacles = GetComponent<BoidObstacleAvoidanceView>();

            // Built once here so ShouldFlee can test each actor's type with a hash lookup through
            // ActorTypeComparer; ShouldFlee therefore needs Start to have run.
            Model.FleeTypesHashed = new System.Collections.Generic.HashSet<ActorType>(Model.FleeTypes, new ActorTypeComparer());

            registerBoidFixedUpdate();
            // Cached for OnUpdateBoid, which measures the flee distance against the player.
            playerTransform = GameView.Instance.LevelView.PlayerTransform;
        }

        public override void OnBoidFixedUpdate()
        {
            if (isFleeing)
            {
                currOATimer += Time.fixedDeltaTime;

                // Flee turns avoidance off; here it comes back after ObstacleAvoidDisTimer
                // seconds, so the boid avoids obstacles again during a long flee.
                if(currOATimer > Model.ObstacleAvoidDisTimer && obstacles != null)
                {
                    obstacles.active = true;
                }
            }
        }


        public virtual void OnTriggerEnter(Collider other)
        {
            // A hit from anything with IShotView makes every flocker that has a BoidFleeView flee
            // horizontally away from the shot's position.
            if(Model.FleeWhenShot && other.GetComponent<IShotView>() != null)
            {
                Vector3 directionToFishFromPlayer = transform.position - other.transform.position;
                directionToFishFromPlayer.y = 0;
                
                foreach (IBoid boid in boidCtrl.AllFlockers)
                {
                    IBoidBehavior fleeBehav = boid.getBehavior(typeof(BoidFleeView));

                    if (fleeBehav != null)
                    {
                        ((BoidFleeView) fleeBehav).Flee(directionToFishFromPlayer);
                    }

                    // Called once per flocker, but once one call succeeds, the isFleeing guard in
                    // Flee makes the rest return at once.
                    Flee(directionToFishFromPlayer);
                }
            }
        }
        
        /// <summary>
        /// Ends the visible flee and notifies take-on listeners; isFleeing stays true, so OnFleeing
        /// carries on into the cooldown phase.
        /// </summary>
        protected virtual void StopFleeVisuals()
        {
            currFleeingTime = 0f;
            currOATimer = 0f;

            boidCtrl.ResetSpeed();

            fleeDirection = Vector3.zero;
            
            _areFleeingVisualsReset = true;
            
            _onTakeOn?.Invoke();
        }

        /// <summary>
        /// Ends the cooldown by rerunning the reset, then clears both flags so the next ShouldFlee
        /// check can start a new flee.
        /// </summary>
        private void StopFleeing()
        {
            StopFleeVisuals();
            
            isFleeing = false;
            _areFleeingVisualsReset = false;
        }

        /// <summary>
        /// Advances the flee timer by the controller's TickInterval per call and runs two phases.
        /// Example with FleeTime 3, TimeBeforeCanFleeAgain 2 and TickInterval 0.5: the visuals stop
        /// on the seventh call (3.5 &gt; 3), which resets the timer, and the cooldown ends five
        /// calls later (2.5 &gt; 2).
        /// </summary>
        protected virtual void OnFleeing()
        {
            currFleeingTime += boidCtrl.Model.TickInterval;
                        
            if(_areFleeingVisualsReset)
            {
                if(currFleeingTime > Model.TimeBeforeCanFleeAgain)
                {
                    StopFleeing();
                }

                return;
            }

            // End of the visible flee; unless acting as a state machine, the speed amplifier and
            // the behaviours that Flee disabled are restored.
            if(currFleeingTime > Model.FleeTime)
            {
                StopFleeVisuals();

                if (!actAsStateMachine)
                {
                    boidCtrl.ResetSpeedAmplifier();

                    if (rndRot != null)
                    {
                        rndRot.active = true;
                    }

                    if (swimBehavior != null)
                    {
                        swimBehavior.onlyDoFlocking = false;
                    }

                    if(obstacles != null)
                    {
                        obstacles.active = true;
                    }
                }
            }
        }

        /// <summary>
        /// Finds the first registered actor whose type is in the flee set and that lies within
        /// FleeDist, comparing squared distances to avoid a square root. With FleeDist 10 the limit
        /// is 100, so an actor 8 units away (64) triggers a flee. Returns false with a zero vector
        /// when near-fleeing is off or no level is loaded.
        /// </summary>
        protected bool ShouldFlee(out Vector3 direction)
        {
            if(!Model.FleeWhenNear)
            {
                direction = Vector3.zero;
                return false;
            }

            if(GameView.Instance.LevelView == null)
            {
                direction = Vector3.zero;
                return false;
            }

            var allActors = GameView.Instance.LevelView.ActorManager.AllRegisterdActors;
            var length = allActors.Count;
            var pos = boidCtrl.position;
            
            var dist = Model.FleeDist * Model.FleeDist;

            for (var i = 0; i < length; i++)
            {
                var act = allActors[i];

                if (!Model.FleeTypesHashed.Contains(act.ActorType))
                {
                    continue;
                }

                var actTransform = act.myTransform;

                if (Vector3.SqrMagnitude(actTransform.position - pos) < dist)
                {
                    direction = actTransform.position - pos;
                    return true;
                }
            }

            direction = Vector3.zero;
            return false;
        }

        public override void OnUpdateBoid()
        {
            // While fleeing, no new threat is checked; the update only advances the current flee.
            if(isFleeing)
            {
                OnFleeing();
                return;
            }

            var shouldFlee = ShouldFlee(out var direction);

            if(!shouldFlee)
            {
                return;
            }

            // The direction from ShouldFlee is discarded: the flee is aimed away from the player,
            // and it only proceeds if the player is also within FleeDist.
            direction = playerTransform.position - boidCtrl.transform.position;
            float distanceToPlayerSquare = Vector3.SqrMagnitude(direction);
            float fleeDistSquare = Model.FleeDist * Model.FleeDist;
            
            if (distanceToPlayerSquare > fleeDistSquare)
            {
                return;
            }
            
            // Flattened before normalising, so the boid flees horizontally.
            direction.y = 0;
            direction.Normalize();
            //Use minus direction, because we want to roam away from trigger and from its direction
            direction *= -1f;

            // Skipped when AlwaysFlee is set; otherwise, if any flocker with a BoidFleeView is
            // already fleeing, this boid does not start its own flee.
            bool surroundingFishIsFleeing = false;

            //Try to see if our neighbours are fleeing.
            if (!Model.AlwaysFlee)
            {
                var allFlockers = boidCtrl.AllFlockers;
                var countFlockers = allFlockers.Count;

                for (int i = 0, e = countFlockers;
                    i < e;
                    i++)
                {
                    // Entries whose GameObject is null, as with destroyed objects in Unity, are
                    // skipped.
                    GameObject flocker = allFlockers[i].GameObject;

                    if (flocker == null)
                    {
                        continue;
                    }

                    BoidFleeView fleeView = flocker.GetComponent<BoidFleeView>();

                    if (fleeView != null && fleeView.isFleeing)
                    {
                        surroundingFishIsFleeing = true;
                        break;
                    }
                }
            }

            if (surroundingFishIsFleeing)
            {
                return;
            }

            Flee(direction);
        }

        protected virtual void OnFlee()
        {
        }

        protected virtual void OnTakeOn()
        {

        }


        /// <summary>
        /// Listeners added here run whenever a flee starts, including in state-machine mode.
        /// </summary>
        public void RegisterOnFlee(System.Action action)
        {
            _onFlee += action;
        }

        /// <summary>
        /// Listeners added here run each time StopFleeVisuals runs.
        /// </summary>
        public void RegisterOnTakeOn(System.Action action)
        {
            _onTakeOn += action;
        }
        
        /// <summary>
        /// Starts a flee unless one is already running. With OnlyFleeOnLowHealth, the boid only
        /// flees when its FishAIView health percentage is at or below lowHealthPercentage, and that
        /// component must then exist.
        /// </summary>
        public virtual void Flee(Vector3 direction)
        {
            if (isFleeing) return;

            if(actAsStateMachine)
            {
                _onFlee?.Invoke();
                isFleeing = true;
                return;
            }

            if (Model.OnlyFleeOnLowHealth)
            {
                var fAiView = GetComponent<FishAIView>();

                if (fAiView.Model.healthSystem.Percentage > fAiView.Model.lowHealthPercentage)
                {
                    return;
                }
            }

            // Listeners are notified only once the flee goes ahead.
            _onFlee?.Invoke();

            // Forces a positive speed change so the boid speeds up rather than slows down, then
            // scales it by the flee amplifier.
            boidCtrl.Model.SpeedChange = Mathf.Abs(boidCtrl.Model.SpeedChange); //faster as well

            boidCtrl.Model.SpeedChangeAmplifier = Model.SpeedAmplifier;

            fleeDirection = direction;

            isFleeing = true;

            // Random rotation and obstacle avoidance are paused and swimming is limited to
            // flocking; OnFleeing and OnBoidFixedUpdate turn them back on.
            if(rndRot != null)
            {
                rndRot.active = false;
            }

            if (swimBehavior != null)
            {
                swimBehavior.onlyDoFlocking = true;
            }
            
            if(obstacles != null)
            {
                obstacles.active = false;
            }

            // Rotates the heading about world up by a random angle from RealRandom.Next with
            // bounds -FleeAngleDeg/2 and FleeAngleDeg.
            var random = CydaNix.Util.RealRandom.Next(-Model.FleeAngleDeg / 2f, Model.FleeAngleDeg);
            
            boidCtrl.direction = Quaternion.AngleAxis(random, Vector3.up) * direction;
            boidCtrl.Model.CurrSpeedRange = Model.FleeingSpeedRange;

            SetFleeingFlockFactors();
        }
    }
}
