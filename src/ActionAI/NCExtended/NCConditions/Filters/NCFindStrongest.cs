/*
 * Sets Target to the Actors entry with the highest health above zero and succeeds only if there is
 * one; otherwise Target is cleared.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Find Strongest")]
    [Category("☼ Evdarel/Find")]
    public class NCFindStrongest : ConditionTask
    {
        [BlackboardOnly] public BBParameter<Transform> Target;
        [BlackboardOnly] public BBParameter<List<Transform>> Actors;

        protected override bool OnCheck()
        {
            Target.value = NCFilters.FindStrongest(Actors.value);
            return Target.value != null;
        }
    }
}
