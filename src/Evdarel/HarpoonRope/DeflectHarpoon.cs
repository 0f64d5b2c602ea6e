/*
 * On Init, knocks the body with an impulse along hitDirection, rotated by random angles of up to
 * _hitRotation degrees per axis and applied at _topParent's position, then registers for OnUpdate.
 * Once it has dropped _fallLimit below its height at Init, it unregisters, restores the local pose
 * saved in Awake, zeroes velocity and deactivates _topParent.
 */
using UnityEngine;

namespace Evdarel.HarpoonRope
{
	public class DeflectHarpoon : MonoListener
	{
		[SerializeField]
		private GameObject 	_topParent;
		
		private Rigidbody 		 _rigidbody;
		private Vector3	 		 _startPos;
		private Quaternion	 	 _startRot;

		private float _currentFall;

		[SerializeField]
		private float _fallLimit 	  = 30f;
		[SerializeField]
		private float _hitForce      = 10f;
		[SerializeField]
		private float _hitRotation   = 20f;


		private void Awake()
		{
			_rigidbody 		 = GetComponent<Rigidbody>();
			_startPos		 = transform.localPosition;
			_startRot		 = transform.localRotation;
		}

		public void Init(Vector3 hitDirection)
		{
			_currentFall  = _rigidbody.position.y;
			float randX 	  = Random.value * _hitRotation;
			float randY 	  = Random.value * _hitRotation;
			float randZ 	  = Random.value * _hitRotation;

			_rigidbody.AddForceAtPosition(Quaternion.Euler(randX, randY, randZ) * (_hitForce * hitDirection), _topParent.transform.position, ForceMode.Impulse);
			RegisterUpdate();
		}

		public override void OnUpdate()
		{
			// Example: Init at y 12 with limit 30 resets once the body is below y -18.
			if (_rigidbody.position.y < _currentFall - _fallLimit)
			{
				UnregisterUpdate();

				transform.localRotation		 = _startRot;

				// _startPos is a local position captured in Awake, restored as the local position.
				transform.localPosition		 = _startPos;
				
				_rigidbody.velocity	     	 = Vector3.zero;
				
				_topParent.SetActive(false);
			}
		}
	}
}
