/*
 * Finds the nearest enemy weapon whose forward axis points at the agent and starts an
 * AvoidIncoming action away along that weapon's forward. It gathers every IWeaponView under the
 * listed enemies, keeps the closest one inside MaxDistance and within MaxWeaponAngle, and fails
 * when none qualifies.
 */
using System.Collections.Generic;
using ActionAI.Actions.Movement;
using Evdarel;
using JetBrains.Annotations;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Movement
{
	[Name("Avoid Weapons")]
	[Category("☼ Evdarel/Movement")]
	public class AvoidWeapons : NCActionAITask<AvoidIncoming>
	{
		[BlackboardOnly]
		public BBParameter<List<Transform>> Enemies;

		public BBParameter<float> MaxDistance;
		public BBParameter<float> MaxWeaponAngle;

		private float _maxDistanceSqr;

		private readonly List<IWeaponView> _weapons = new List<IWeaponView>();
		private Rigidbody _rigidbody;


		protected override string OnInit()
		{
			// MaxDistance is read once here, so later blackboard changes to it do not affect the
			// search.
			_maxDistanceSqr = MaxDistance.value * MaxDistance.value;
			_rigidbody = agent.GetComponent<Rigidbody>();
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			if (Enemies.value == null || Enemies.value.Count <= 0)
			{
				EndAction(false);
				return;
			}

			// The list is reused across executions and cleared first, so weapons from a previous
			// run do not carry over.
			_weapons.Clear();
			var enemyCount = Enemies.value.Count;
			for (var i = 0; i < enemyCount; i++)
			{
				if (Enemies.value[i] == null)
					continue;

				_weapons.AddRange(Enemies.value[i].GetComponentsInChildren<IWeaponView>());
			}

			Transform weaponTransform = null;
			// Starting at the squared maximum means only weapons strictly inside MaxDistance can
			// win; it also keeps distances squared, matching distanceSqr.
			var minDistance = _maxDistanceSqr;
			var direction = Vector3.zero;
			enemyCount = _weapons.Count;
			for (var i = 0; i < enemyCount; i++)
			{
				var weaponFoward = _weapons[i].Transform;
				var distance = Actor.position - weaponFoward.position;
				var distanceSqr = distance.sqrMagnitude;
				// This measures the angle between the weapon's forward and the line from the
				// weapon to the agent; 0 means the weapon points straight at the agent.
				var angle = Vector3.Angle(distance.normalized, weaponFoward.forward);
				if (distanceSqr < minDistance && angle < MaxWeaponAngle.value)
				{
					minDistance = distanceSqr;
					direction = weaponFoward.forward;
					weaponTransform = weaponFoward;
				}
			}

			if (weaponTransform == null)
			{
				EndAction(false);
				return;
			}

			base.OnExecute();

			// Gets the threat direction, the winner's squared distance, the squared limit, and the
			// agent's own heading taken from its Rigidbody velocity.
			Action.Init(direction.normalized, minDistance, _maxDistanceSqr, _rigidbody.velocity.normalized);
			AssignAction();
			EndAction(true);
		}
	}
}
