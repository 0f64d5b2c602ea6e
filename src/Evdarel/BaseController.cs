/*
 * Stores the model passed to Setup; overrides must call base to keep it.
 */
using UnityEngine;

namespace Evdarel {
    public class BaseController<M> where M : BaseModel
    {
        protected M Model { get; set; }

        public virtual void Setup(M model)
        {
            Model = model;
        }

    }
}
