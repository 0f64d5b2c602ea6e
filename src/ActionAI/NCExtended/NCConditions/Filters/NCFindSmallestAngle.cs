/*
 * Stores in Target the Actors entry whose direction lies closest to this agent's forward vector,
 * and succeeds only when one is found.
 */
using System.Collections.Generic;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Find Smallest Angle")]
    [Category("☼ Evdarel/Find")]
    public class NCFindSmallestAngle : ConditionTask
    {
        [BlackboardOnly] public BBParameter<Transform> Target;
        [BlackboardOnly] public BBParameter<List<Transform>> Actors;
        private Transform _actor;

        protected override string OnInit()
        {
            _actor = agent.GetComponentInParent<ISkyActorView>().myTransform;
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // If the cached transform reads as null, the lookup runs again. If it is still null,
            // the search returns null and the check fails.
            if (_actor == null)
                OnInit();

            Target.value = NCFilters.FindSmallestAngle(_actor, Actors.value);
            return Target.value != null;
        }
    }
}
