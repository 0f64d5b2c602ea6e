/*
 * Creates a new model and controller on construction and hands the model to Setup, so both are
 * ready at once.
 */
using UnityEngine;

namespace Evdarel {
    public class BaseNonMonoView<M, C> : NonMonoListener
        where M : BaseModel, new()
        where C : BaseController<M>, new()
    {
        public M Model;
        public BaseNonMonoView()
        {
            Model = new M();
            Controller = new C();
            Controller.Setup(Model);
        }

        public C Controller { get; set; }
    }
}
