/*
 * Compares the horizontal distance between two points with Distance, using the chosen compare
 * method.
 */
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions
{
    [Name("Distance Between")]
    [Category("☼ Evdarel/Conditions")]
    public class NCDistanceBetween : ConditionTask
    {
        public BBParameter<Vector3> Start;
        public BBParameter<Vector3> End;
        public BBParameter<float> Distance;
        public CompareMethod CheckType = CompareMethod.LessThan;

        [SliderField(0f, 0.1f)]
        public float MaxError = 0.05f;

        protected override bool OnCheck()
        {
            var s = Start.value;
            var e = End.value;
            // Both points lose their height, so only the flat distance
            // counts.
            s.y = 0;
            e.y = 0;
            // Both sides are squared. The points (0,5,0) and (6,0,8) give 100 against 10 squared,
            // which is the same as comparing 10 with 10. MaxError therefore applies to the squared
            // values.
            return OperationTools.Compare((s - e).sqrMagnitude, Distance.value * Distance.value, CheckType,
                MaxError);
        }
    }
}
