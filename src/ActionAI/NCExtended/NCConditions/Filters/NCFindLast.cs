/*
 * Writes the last entry of Actors into Target and succeeds only when that entry is non-null. A
 * null or empty list fails and leaves Target untouched.
 */
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Find Last")]
    [Category("☼ Evdarel/Find")]
    public class NCFindLast : ConditionTask
    {
        [BlackboardOnly] public BBParameter<Transform> Target;
        [BlackboardOnly] public BBParameter<List<Transform>> Actors;

        protected override bool OnCheck()
        {
            if (Actors.value is not { Count: > 0 })
                return false;

            Target.value = Actors.value.Last();
            return Target.value != null;
        }
    }
}
