/*
 * Succeeds when the Target transform carries the chosen tag; Target must not be null.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions
{
    [Name("Has Tag")]
    [Category("☼ Evdarel/Conditions")]
    public class NCHasTag : ConditionTask
    {
        public BBParameter<Transform> Target;
        [TagField] public string Tag;

        protected override bool OnCheck()
        {
            return Target.value.CompareTag(Tag);
        }
    }
}
