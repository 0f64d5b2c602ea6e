/*
 * Points the weapon at a blackboard target. OnInit caches the shot speed and range from the first
 * IWeaponView in the children. Each execution then loads the target's position and Rigidbody
 * velocity, along with those values, into a Target action and assigns it.
 */
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using ActionAI.Actions.Weapon;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Weapon
{
    [Name("Target Weapon")]
    [Category("☼ Evdarel/Weapon")]
    public class NCTargetWeapon : NCActionAITask<Target>
    {
        public BBParameter<Transform> Target;
        [SliderField(0, 2)] public BBParameter<float> PredictionStrength;

        float _bulletSpeed;
        float _weaponRange;

        protected override string OnInit()
        {
            var weapon = agent.GetComponentInChildren<IWeaponView>();
            // If no weapon is found, the bullet speed and range stay at zero.
            if (weapon == null) return base.OnInit();
            var info = weapon.ShotInfo();
            // Speed() is divided by the fixed time step, so a speed of 0.5 with a step of 0.02
            // gives 25.
            _bulletSpeed = info.Speed() / Time.fixedDeltaTime;
            _weaponRange = info.Range();

            return base.OnInit();
        }

        protected override void OnExecute()
        {
            if (Target == null || Target.value == null)
            {
                EndAction(false);
                return;
            }

            base.OnExecute();
            Action.Init(Target.value.position);
            Action.PredictionStrength = PredictionStrength.value;
            Action.TargetVelocity = Target.value.GetComponent<Rigidbody>().velocity;
            Action.BulletSpeed = _bulletSpeed;
            Action.WeaponRange = _weaponRange;
            AssignAction();
            EndAction(true);
        }
    }
}
