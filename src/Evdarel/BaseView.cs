/*
 * Awake creates the controller and gives it the Model field as is, possibly null; subclasses
 * overriding Awake must call base.
 */
using UnityEngine;

namespace Evdarel {
    public class BaseView<M, C> : MonoListener
        where M : BaseModel
        where C : BaseController<M>, new()
    {
        public M Model;
        protected C Controller { get; set; }

        public virtual void Awake()
        {
            Controller = new C();
            Controller.Setup(Model);
        }
    }
}
