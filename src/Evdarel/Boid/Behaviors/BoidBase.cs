using System.Linq;
using Evdarel.Interfaces;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    public class BaseBehaviorModel : BaseModel
    {
        public bool visualize;

        internal bool active = true;
    }

    [RequireComponent(typeof(AIBoidView))]
    public abstract class BaseBehaviorView<M, C> : BaseView<M, C>, IBoidBehavior
        where M : BaseBehaviorModel
        where C : BaseController<M>, new()
    {
        internal AIBoidView boidCtrl;

        /// <summary>
        /// Setting this fires OnActivate or OnDeactivate every time, even when the value does not
        /// change.
        /// </summary>
        public new bool active
        {
            get { return Model.active; }
            set
            {
                Model.active = value;
                if(value)
                {
                    OnActivate();
                } else
                {
                    OnDeactivate();
                }
            }
        }

        //this is called from boidCtrl
        public abstract void OnUpdateBoid();

        public virtual void OnBoidFixedUpdate()
        {
            //we dont want to do anything yet
        }

        public void registerBoidFixedUpdate()
        {
            boidCtrl.RegisterBoidFixedUpdate(OnBoidFixedUpdate);
        }
        
        /// <summary>
        /// Inactive behaviours skip their tick but keep any fixed-update hook they registered.
        /// </summary>
        private void InternalUpdateBoid()
        {
            if(Model.active)
            {
                OnUpdateBoid();
            }
        }

        // Unity method, called before any update method is called. here we are searching objects, which are no children of
        // the gameObject we attached this script to
        public override void Awake()
        {
            base.Awake();
        }

        protected virtual void Start()
        {
            // Fetched in Start, not Awake, because registration needs the boid component to be
            // initialised.
            boidCtrl = GetComponent<AIBoidView>();
            boidCtrl.RegisterBehaviorUpdate(InternalUpdateBoid);
        }

        protected virtual void OnDeactivate() { }

        protected virtual void OnActivate() { }

        // Unity method, called every ... if the gameObject this script is attached to is in the view of a camera
        public sealed override void OnUpdate() { }

        // Unity method, called every x frame. this is always independent of the framerate of the game!
        // call more constantly then Update(). 
        public sealed override void OnFixedUpdate() { }

        // Unity method, called after every Update()
        public sealed override void OnLateUpdate() { }

        // Unity method, called in a update, but after the scene was rendered. Override in your script, to use it.
        public sealed override void OnSuperLateUpdate() { }
    }
}
