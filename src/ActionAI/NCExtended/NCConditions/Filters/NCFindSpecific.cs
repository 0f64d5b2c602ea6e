/*
 * Copies Find into Target only when Find is present in Actors. A null list, a null Find or a Find
 * that is not in the list fails and, unlike the other finds, leaves Target as it was.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Find Specific")]
    [Category("☼ Evdarel/Find")]
    public class NCFindSpecific : ConditionTask
    {
        public BBParameter<List<Transform>> Actors;
        public BBParameter<Transform> Find;
        public BBParameter<Transform> Target;

        protected override bool OnCheck()
        {
            if (Actors.value == null || Find.value == null || !Actors.value.Contains(Find.value))
                return false;

            Target.value = Find.value;
            return true;
        }
    }
}
