/*
 * Each tick, adds same-type boids found within mergeRadius to this boid's AllFlockers, firing
 * OnMerge when at least one was added. An optional gizmo shows the radius.
 */
using System;
using Evdarel.Interfaces;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
    [System.Serializable]
    public class BoidMergeModel : BaseBehaviorModel
    {
        public float mergeRadius = 20;
    }

    public class BoidMergeView : BaseBehaviorView<BoidMergeModel, BoidMergeController>
    {
        event Action OnMerge;
        
        protected virtual void OnDrawGizmos()
        {
            if(Model.visualize)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawWireSphere(boidCtrl.transform.position, Model.mergeRadius);
            }
        }

        public override void OnUpdateBoid()
        {
            bool mergeFlag = false;
            
            // The overlap can include this boid's own collider, so it may add itself to its own
            // flocker list.
            var objOverlaps = Physics.OverlapSphere(transform.position, Model.mergeRadius);
            for(int i = 0; i < objOverlaps.Length; i++)
            {
                var comp = objOverlaps[i].GetComponent(typeof(IBoid));
                // Contains is a linear search, so each hit costs time proportional to the size of
                // the flocker list.
                if(comp != null && boidCtrl.Model.Type == ((IBoid)comp).type
                                && !boidCtrl.AllFlockers.Contains(((IBoid)comp)))
                {
                    boidCtrl.AllFlockers.Add(((IBoid)comp));
                    mergeFlag = true;
                }
            }

            // OnMerge fires once per tick, however many boids were added.
            if(mergeFlag)
            {
                OnMerge?.Invoke();
            }
        }

        public void registerOnMerge(Action action)
        {
            OnMerge += action;
        }
    }

    public class BoidMergeController : BaseController<BoidMergeModel>
    {
    }
}
