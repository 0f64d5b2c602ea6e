/*
 * Awake creates the controller and, when the Model field is null, first creates a default model,
 * so Setup never gets null.
 */
using UnityEngine;

namespace Evdarel {
    public class BaseViewDynComp<M, C> : MonoListener
        where M : BaseModel, new()
        where C : BaseController<M>, new()
    {
        public M Model;
        protected C Controller { get; set; }

        public virtual void Awake()
        {
            Controller = new C();
            if(Model == null )
            {
                Model = new M();
            }
            Controller.Setup(Model);
        }
    }
}
