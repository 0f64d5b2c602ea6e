/*
 * Aims and fires at a blackboard target. OnInit reads the weapon's shot speed and range once. Each
 * execution then loads the target's position and Rigidbody velocity, those weapon values, the
 * prediction strength and half the spread angle into a Shoot action before assigning it.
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
    [Name("Shoot")]
    [Category("☼ Evdarel/Weapon")]
    public class NCShoot : NCActionAITask<Shoot>
    {
        public BBParameter<Transform> Target;
        [SliderField(0, 2)] public BBParameter<float> PredictionStrength;
        [SliderField(0, 360)] public BBParameter<float> SpreadAngle;

        float _bulletSpeed;
        float _weaponRange;
        float _halfSpreadAngle;

        protected override string OnInit()
        {
            var weapon = agent.GetComponentInChildren<IWeaponView>();
            // If no weapon is found in the children, every cached value stays at zero, including
            // the half spread.
            if (weapon == null) return base.OnInit();

            var info = weapon.ShotInfo();

            _bulletSpeed = 1f;
            _weaponRange = 30;

            if (info != null)
            {
                // Speed() is divided by the fixed time step, so a speed of 0.5 with a step of 0.02
                // gives 25.
                _bulletSpeed = info.Speed() / Time.fixedDeltaTime;
                _weaponRange = info.Range();
            }

            // SpreadAngle is read only once, here, so later blackboard changes never reach the
            // action. A slider value of 90 becomes 45.
            _halfSpreadAngle = SpreadAngle.value / 2;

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
            Action.SpreadAngle = _halfSpreadAngle;
            // The target must carry a Rigidbody for its velocity to be read.
            Action.TargetVelocity = Target.value.GetComponent<Rigidbody>().velocity;
            Action.BulletSpeed = _bulletSpeed;
            Action.WeaponRange = _weaponRange;
            AssignAction();
            EndAction(true);
        }
    }
}
