/*
 * Sets isSharp once LifeTimer exceeds setupTime; MineShotView.Activate clears it for reuse.
 */
using UnityEngine;

namespace Evdarel
{
    public class MineShotController : ShotController<MineShotModel>
    {
        public void CheckSetupTime(float currentTime)
        {
            if (Model.setupTime < Model.LifeTimer && !Model.isSharp)
            {
                Model.isSharp = true;
            }
        }
    }
}
