/*
 * Sets Target to the first Actors entry tagged Player and succeeds only if one exists; otherwise
 * Target becomes null.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Find Player")]
    [Category("☼ Evdarel/Find")]
    public class NCFindPlayer : ConditionTask
    {
        [BlackboardOnly] public BBParameter<Transform> Target;
        [BlackboardOnly] public BBParameter<List<Transform>> Actors;

        protected override bool OnCheck()
        {
            Target.value = NCFilters.FindPlayer(Actors.value);
            return Target.value != null;
        }
    }
}
