/*
 * Implements IActivable by switching the first child Rigidbody, found in Awake, between simulated
 * and kinematic, so a deactivated actor stops being moved by physics.
 */
using UnityEngine;

namespace Assets.Scripts.Actors.ActionAI.Core.AIMisc
{
	public class AIRigidbodyActivator : MonoBehaviour, global::ActionAI.Core.AIMisc.IActivable
	{
		private Rigidbody _rigidbody;

		private void Awake()
		{
			_rigidbody = GetComponentInChildren<Rigidbody>();
		}

		public void Activate()
		{
			_rigidbody.isKinematic = false;
		}

		public void Deactivate()
		{
			_rigidbody.isKinematic = true;
		}
	}
}
