/*
 * Returns true once per CooldownTime seconds of checking. Each check adds the frame time, and the
 * timer resets to zero when it fires, so any leftover time is dropped.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Weapon
{
    [Name("Cooldown")]
    [Category("☼ Evdarel/Special")]
    public class NCCooldown : ConditionTask
    {
        public BBParameter<float> CooldownTime = 2f;
        float _requestTime;

        protected override bool OnCheck()
        {
            _requestTime += Time.deltaTime;

            if (_requestTime >= CooldownTime.value)
            {
                _requestTime = 0;
                return true;
            }

            return false;
        }
    }
}
