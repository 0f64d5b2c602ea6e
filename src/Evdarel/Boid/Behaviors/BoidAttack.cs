/*
 * Base attack behavior: each tick it checks whether the player lies within attackDist and within
 * attackAngle of the boid's forward, then engages with boosted rotation or disengages, calling the
 * subclass Attack while engaged. A cooldown timer starts on disengage, advances in fixed steps,
 * and blocks both ticking and re-engaging until it passes attackCooldown. OnEngage and OnDisengage
 * let subclasses react, and a flee behavior on the same object forces a disengage and deactivates
 * this one.
 */
using System;
using UnityEngine;


namespace Evdarel.Boid.Behaviors
{
    public class BoidAttackModel : BaseBehaviorModel
    {
        [Header("General Attack Behavior")]
        public float attackAngle;
        public float attackDist;
        public float rotationMultiplier;
        public float attackCooldown;

        internal bool isAttacking;
        internal Transform player;


        /// <summary>
        /// When set, leaving range or FOV does not end the attack; something else must set
        /// isAttacking to false.
        /// </summary>
        internal bool manuallyDisenagage;
    }
    
    public abstract class BoidAttackView<M, C> : BaseBehaviorView<M, C>, IBoidAttacker
        where M : BoidAttackModel, new()
        where C : BaseController<M>, new()
    {
        /// <summary>
        /// Zero means ready; any positive value means cooling down.
        /// </summary>
        private float currAttackTimer;
        
        protected event Action OnEngage;
        protected event Action OnDisengage;
        
        protected void registerEngage(Action del)
        {
            OnEngage += del;
        }
        protected void registerDisengage(Action del)
        {
            OnDisengage += del;
        }
        
        internal bool isAttacking
        {
            get { return Model.isAttacking; }
            set
            {
                if(value)
                {
                    // Engage requests during cooldown are ignored, and OnEngage does not fire.
                    if(currAttackTimer == 0)
                    {
                        OnEngage?.Invoke();
                        Model.isAttacking = value;
                    }
                } else
                {
                    Model.isAttacking = value;
                    // Setting false always restarts the cooldown and fires OnDisengage, even if no
                    // attack was running; starting at one fixed step moves the timer off zero so
                    // OnBoidFixedUpdate keeps counting it.
                    currAttackTimer   = Time.fixedDeltaTime;
                    OnDisengage?.Invoke();
                }
            }
        }

        // Unity method, called before any update method is called. here we are searching objects, which are no children of
        // the gameObject we attached this script to
        protected override void Start()
        {
            base.Start();

            // A GameObject tagged Player must exist at Start; otherwise .transform is read on null
            // and throws.
            Model.player = GameObject.FindGameObjectWithTag("Player").transform;

            registerBoidFixedUpdate();

            var boidFlee = GetComponent<BoidFleeView>();
            if(boidFlee != null)
            {
                boidFlee.RegisterOnFlee(() =>
                {
                    if(isAttacking)
                    {
                        boidCtrl.ResetRotationSpeed();
                    }
                    isAttacking = false;
                    Model.active = false;
                });
            }
        }

        public override void OnBoidFixedUpdate()
        {
            if(currAttackTimer > 0)
            {
                currAttackTimer += Time.fixedDeltaTime;
            }

            // With attackCooldown 2, the timer returns to zero about 2 seconds after a disengage.
            if(currAttackTimer > Model.attackCooldown)
            {
                currAttackTimer = 0;
            }
        }

        public override void OnUpdateBoid()
        {
            if(currAttackTimer != 0)
                return;

            // Vector3.Angle measures the full 3D angle, so height difference also counts against
            // the FOV.
            if(Vector3.Distance(boidCtrl.transform.position, Model.player.position) < Model.attackDist //close enough
               && Vector3.Angle(boidCtrl.forward, Model.player.position - boidCtrl.position) < Model.attackAngle) //FOV
            {
                if(!isAttacking) //when starting to attack
                {
                    isAttacking = true;
                    // The multiplier is applied once at engage and undone by ResetRotationSpeed
                    // when disengaging.
                    boidCtrl.Model.CurrRotSpeed *= Model.rotationMultiplier;
                }
            } else if(isAttacking && !Model.manuallyDisenagage) //player got out of fov or range tigger inactive attack
            {
                isAttacking = false;
                boidCtrl.ResetRotationSpeed();
            }


            if(Model.isAttacking)
            {
                Attack();
            }
        }

        protected abstract void Attack();
    }
}
