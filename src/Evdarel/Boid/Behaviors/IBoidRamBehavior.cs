/*
 * Boid ramming behavior: Setup binds the view, the model and its own GameObject, then the attack,
 * FixedUpdate and trigger callbacks run.
 */
using Evdarel.StatSystem;
using UnityEngine;

namespace Evdarel.Boid.Behaviors
{
	public interface IBoidRamBehavior
	{
		void AttackUpdate();
		void FixedUpdate();
		void OnTriggerEnter (Collider other);
		void Setup(BoidRammerView view, BoidRammerModel model, GameObject self);
	}
}
