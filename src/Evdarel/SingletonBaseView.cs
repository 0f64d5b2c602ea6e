/*
 * Generic view base that keeps the first instance of V as the static Instance; any later instance
 * destroys its own component in Awake and skips base.Awake.
 */
using System;

namespace Evdarel
{
    using UnityEngine;

    public class SingletonBaseView<M, V, C> : BaseView<M, C>
        where M : BaseModel
        where V : BaseView<M, C>
        where C : BaseController<M>, new()
    {
        public static V Instance { get; private set; }

        public override void Awake()
        {
            if (Instance == null)
            {
                Instance = (V)Convert.ChangeType(this, typeof(V));
            }
            else
            {
                Destroy(this);
                return;
            }
            base.Awake();
        }
    }
}
